// Stand-in for the Tesla preview renderer, Tesla_pt.exe: it keeps what the editor sends and draws
// nothing. This file holds its geometry: camera rays, the view matrix, a flat ground at height 0,
// object picks and habitat rectangles.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace TeslaStandIn
{
	/// <summary>
	/// A point or direction, sent as three floats.
	/// </summary>
	public struct Vec
	{
		public float x, y, z;

		public Vec(float fX, float fY, float fZ)
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		/// <summary>
		/// Three floats of a stored value, starting at float index i.
		/// </summary>
		public Vec(byte[] kBytes, int i)
		{
			x = BitConverter.ToSingle(kBytes, 4 * i);
			y = BitConverter.ToSingle(kBytes, 4 * i + 4);
			z = BitConverter.ToSingle(kBytes, 4 * i + 8);
		}

		public static Vec Read(BinaryReader r)
		{
			return new Vec(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
		}

		public void Write(BinaryWriter w)
		{
			w.Write(x);
			w.Write(y);
			w.Write(z);
		}

		public static Vec operator +(Vec a, Vec b) { return new Vec(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vec operator -(Vec a, Vec b) { return new Vec(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vec operator *(Vec a, float f) { return new Vec(a.x * f, a.y * f, a.z * f); }
		public static float Dot(Vec a, Vec b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		public Vec Unit
		{
			get { return this * (1.0f / (float)Math.Sqrt(Dot(this, this))); }
		}
	}

	/// <summary>
	/// The maths that the client leaves to the engine.
	/// </summary>
	public class Geometry
	{
		/// <summary>
		/// The object radius given when the editor has none: it reads the radius from the engine,
		/// which would take it from the model.
		/// </summary>
		public const float DEFAULT_RADIUS = 10.0f;

		/// <summary>
		/// A camera's axes from its Rotation, whose columns are right, up and direction, and the
		/// half extents of its view window (at unit distance, or in world units when parallel).
		/// </summary>
		static void Axes(RemoteObject kCam, out Vec c, out Vec r, out Vec u, out Vec d, out float w, out float h)
		{
			byte[] kPos = (byte[])kCam.Values["Position"];
			byte[] kRot = (byte[])kCam.Values["Rotation"];
			byte[] kWindow = (byte[])kCam.Values["ViewWindow"];
			c = kPos != null ? new Vec(kPos, 0) : new Vec(0, 0, 0);
			r = new Vec(1, 0, 0);
			u = new Vec(0, 1, 0);
			d = new Vec(0, 0, 1);
			if (kRot != null)
			{
				r = new Vec(Float(kRot, 0), Float(kRot, 4), Float(kRot, 8));
				u = new Vec(Float(kRot, 1), Float(kRot, 5), Float(kRot, 9));
				d = new Vec(Float(kRot, 2), Float(kRot, 6), Float(kRot, 10));
			}
			// An unset view window would divide by zero; this one sees about 53 by 41 degrees.
			w = kWindow != null ? Float(kWindow, 0) : 0;
			h = kWindow != null ? Float(kWindow, 1) : 0;
			if (w == 0 || h == 0)
			{
				w = 0.5f;
				h = 0.375f;
			}
		}

		public static float Float(byte[] kBytes, int i)
		{
			return BitConverter.ToSingle(kBytes, 4 * i);
		}

		static bool Parallel(RemoteObject kCam)
		{
			byte[] kFlag = (byte[])kCam.Values["ParallelProjection"];
			return kFlag != null && kFlag[0] != 0;
		}

		/// <summary>
		/// The ray through the centre of pixel (x, y) of the camera's window. Perspective rays
		/// start at the camera; parallel ones start on the view window and run along the
		/// direction. As in the renderer, the camera's right vector points to the window's left.
		/// </summary>
		public static void CameraRay(RemoteObject kCam, int x, int y, out Vec kStart, out Vec kDir)
		{
			Vec c, r, u, d;
			float w, h;
			Axes(kCam, out c, out r, out u, out d, out w, out h);
			int iWidth, iHeight;
			WindowSize(kCam.Window, out iWidth, out iHeight);
			float fX = 2.0f * (x + 0.5f) / iWidth - 1.0f;
			float fY = 1.0f - 2.0f * (y + 0.5f) / iHeight;
			Vec kOffset = r * (-fX * w) + u * (fY * h);
			if (Parallel(kCam))
			{
				kStart = c + kOffset;
				kDir = d;
			}
			else
			{
				kStart = c;
				kDir = (d + kOffset).Unit;
			}
		}

		/// <summary>
		/// The camera's ViewMatrix: rows 0 to 2 of a 4x4 that, applied to [p, 1], give x and y
		/// as fractions of the window (divided by z when perspective) and z as the depth along
		/// the view direction. This is what TeslaCamera.WorldToScreenPoint expects.
		/// </summary>
		public static byte[] ViewMatrix(RemoteObject kCam)
		{
			Vec c, r, u, d;
			float w, h;
			Axes(kCam, out c, out r, out u, out d, out w, out h);
			bool bParallel = Parallel(kCam);
			Vec[] kRows = new Vec[3];
			kRows[0] = r * (-0.5f / w);
			kRows[1] = u * (-0.5f / h);
			kRows[2] = d;
			if (!bParallel)
			{
				kRows[0] = kRows[0] + d * 0.5f;
				kRows[1] = kRows[1] + d * 0.5f;
			}
			MemoryStream kStream = new MemoryStream();
			BinaryWriter w4 = new BinaryWriter(kStream);
			for (int i = 0; i < 3; i++)
			{
				kRows[i].Write(w4);
				w4.Write(-Vec.Dot(kRows[i], c) + (bParallel && i < 2 ? 0.5f : 0.0f));
			}
			return kStream.ToArray();
		}

		/// <summary>
		/// Where a ray meets the flat ground at height 0; false when it runs parallel to it or
		/// away from it.
		/// </summary>
		public static bool Ground(Vec kStart, Vec kDir, out Vec kPoint)
		{
			kPoint = kStart;
			if (kDir.y == 0 || -kStart.y / kDir.y < 0)
				return false;
			kPoint = kStart + kDir * (-kStart.y / kDir.y);
			return true;
		}

		/// <summary>
		/// How far along a unit ray an object lies, or -1 when the ray passes outside its radius
		/// or the object is behind the start.
		/// </summary>
		public static float Hit(Vec kStart, Vec kDir, Vec kCentre, float fRadius)
		{
			float t = Vec.Dot(kCentre - kStart, kDir);
			Vec kOff = kCentre - (kStart + kDir * t);
			return (t >= 0 && Vec.Dot(kOff, kOff) <= fRadius * fRadius) ? t : -1;
		}

		/// <summary>
		/// Whether the ground point (x, z) lies in a rectangle of the given centre and full size,
		/// turned by fAngle radians about its centre, as the editor draws habitat layers.
		/// </summary>
		public static bool InRectangle(Vec kPoint, byte[] kCentre, byte[] kSize, byte[] kAngle)
		{
			float fAngle = kAngle != null ? -Float(kAngle, 0) : 0;
			float dx = kPoint.x - Float(kCentre, 0);
			float dz = kPoint.z - Float(kCentre, 1);
			float fX = dx * (float)Math.Cos(fAngle) - dz * (float)Math.Sin(fAngle);
			float fZ = dx * (float)Math.Sin(fAngle) + dz * (float)Math.Cos(fAngle);
			return Math.Abs(fX) <= Float(kSize, 0) / 2 && Math.Abs(fZ) <= Float(kSize, 1) / 2;
		}

		#region Window size
		// CAMERARAY sends pixels but no window size. Under Mono a control's Handle is an X11
		// window, so the size is asked of the X server; without one, 640 by 480 is assumed.

		delegate int XErrorHandler(IntPtr pDisplay, IntPtr pEvent);

		[DllImport("libX11.so.6")]
		static extern IntPtr XOpenDisplay(IntPtr pName);

		[DllImport("libX11.so.6")]
		static extern IntPtr XSetErrorHandler(XErrorHandler kHandler);

		[DllImport("libX11.so.6")]
		static extern int XGetGeometry(IntPtr pDisplay, IntPtr pWindow, out IntPtr pRoot, out int x, out int y,
			out uint iWidth, out uint iHeight, out uint iBorder, out uint iDepth);

		static IntPtr s_pDisplay = IntPtr.Zero;
		static bool s_bTried = false;

		// Kept in a field so that the collector does not free the callback that X holds.
		static XErrorHandler s_kIgnoreErrors = delegate(IntPtr pDisplay, IntPtr pEvent) { return 0; };

		static void WindowSize(int iWindow, out int iWidth, out int iHeight)
		{
			iWidth = 640;
			iHeight = 480;
			if (!s_bTried)
			{
				s_bTried = true;
				try
				{
					s_pDisplay = XOpenDisplay(IntPtr.Zero);
					// A window that is gone would otherwise end the process through X's default
					// error handler.
					XSetErrorHandler(s_kIgnoreErrors);
				}
				catch (DllNotFoundException)
				{
				}
			}
			IntPtr pRoot;
			int x, y;
			uint w, h, b, iDepth;
			if (s_pDisplay != IntPtr.Zero && XGetGeometry(s_pDisplay, (IntPtr)iWindow, out pRoot, out x, out y, out w, out h, out b, out iDepth) != 0)
			{
				iWidth = (int)w;
				iHeight = (int)h;
			}
		}
		#endregion
	}
}
