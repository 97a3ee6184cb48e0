using System;
using System.Xml;
using NUnit.Framework;
using Belief.Math3D;

namespace GartaRa.Test
{
	/// <summary>
	/// Tests the Belief.Math3D rules that picking, the axis gizmo and rotations rest on.
	/// </summary>
	public class MathTest : TestCase
	{
		public MathTest(string name) : base(name)
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite(typeof(MathTest));
				return suite;
			}
		}

		/// <summary>
		/// A camera ray, given as start and end, meets the plane y = 10 halfway down.
		/// </summary>
		public void TestRayMeetsPlane()
		{
			Plane p = new Plane(Vector3D.YAxis, new Vector3D(0, 10, 0));
			Vector3D start = new Vector3D(1, 30, 2);

			Assertion.Assert(p.IsIntersection(start, new Vector3D(1, -10, 2)));
			Assertion.AssertEquals(new Vector3D(1, 10, 2), p.GetIntersection(start, new Vector3D(1, -10, 2)));
			Assertion.Assert(!p.IsIntersection(start, new Vector3D(1, 20, 2)));
			Assertion.Assert(!Plane.Zero.IsIntersection(start, new Vector3D(1, -10, 2)));
		}

		public void TestCrossDotNormalize()
		{
			Assertion.AssertEquals(Vector3D.ZAxis, Vector3D.Cross(Vector3D.XAxis, Vector3D.YAxis));
			Assertion.AssertEquals(0f, Vector3D.XAxis * Vector3D.YAxis);

			Vector3D v = new Vector3D(3, 0, 4);
			v.Normalize();
			Assertion.AssertEquals(new Vector3D(0.6f, 0, 0.8f), v);

			// Vector2D.Normalize hands back the old length, as the road control handles need.
			Vector2D w = new Vector2D(3, 4);
			Assertion.AssertEquals(5f, w.Normalize());
			Assertion.AssertEquals(new Vector2D(0.6f, 0.8f), w);
		}

		/// <summary>
		/// Multiply turns a vector as the quaternion does and ignores the position; Transform
		/// adds it.
		/// </summary>
		public void TestMultiplyAndTransform()
		{
			Quaternion q = Quaternion.CreateQuaternion();
			q.FromAngleAxis((float)Math.PI / 2, Vector3D.YAxis);
			Matrix m = q.ToRotationMatrix();
			m.Position = new Vector3D(10, 0, 0);

			Vector3D v = Vector3D.XAxis;
			v.Multiply(m);
			Assertion.Assert((v - q * Vector3D.XAxis).GetMagnitude() < 1e-5f);
			Assertion.Assert((v + Vector3D.ZAxis).GetMagnitude() < 1e-5f);

			v = Vector3D.XAxis;
			v.Transform(m);
			Assertion.Assert((v - new Vector3D(10, 0, -1)).GetMagnitude() < 1e-5f);
		}

		/// <summary>
		/// Reads the x, y, z children that Formations.xml and the mission transforms hold.
		/// </summary>
		public void TestUnserialize()
		{
			XmlDocument kDoc = new XmlDocument();
			kDoc.LoadXml("<Position><x>-50</x><y>0</y><z>-50</z></Position>");
			Vector3D v = Vector3D.Zero;
			v.Unserialize(kDoc.DocumentElement);
			Assertion.AssertEquals(new Vector3D(-50, 0, -50), v);

			Transform t = new Transform();
			t.Position = v;
			XmlElement kTransform = kDoc.CreateElement("transform");
			t.Serialize(kTransform);
			Transform read = new Transform();
			read.Unserialize(kTransform);
			Assertion.AssertEquals(v, read.Position);
			Assertion.AssertEquals(1f, read.Scale);
		}
	}
}
