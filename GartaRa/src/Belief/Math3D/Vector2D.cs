using System;
using System.IO;

namespace Belief.Math3D
{
	/// <summary>2D vector. A struct, so assignment copies the values.</summary>
	public struct Vector2D
	{
		public static readonly Vector2D	Zero	= new Vector2D( 0, 0 );
		public static readonly Vector2D	XAxis	= new Vector2D( 1, 0 );

		public float x;
		public float y;

		public Vector2D( float X, float Y )
		{
			x	= X;
			y	= Y;
		}

		/// <summary>
		/// The z of the 3D cross product: positive when B lies counter-clockwise of A.
		/// </summary>
		public static float Cross( Vector2D A, Vector2D B )
		{
			return A.x * B.y - A.y * B.x;
		}
		public static float Dot( Vector2D A, Vector2D B )
		{
			return A.x * B.x + A.y * B.y;
		}

		public float GetMagnitude()
		{
			return (float)Math.Sqrt( x * x + y * y );
		}
		/// <summary>
		/// Makes this unit length and returns the length it had.
		/// </summary>
		public float Normalize()
		{
			float fLength = GetMagnitude();
			x /= fLength;
			y /= fLength;
			return fLength;
		}
		public Vector2D Abs()
		{
			return new Vector2D( Math.Abs( x ), Math.Abs( y ) );
		}
		/// <summary>
		/// Returns this turned by Angle radians counter-clockwise about Center.
		/// </summary>
		public Vector2D RotateAroundPoint( float Angle, Vector2D Center )
		{
			float fCos	= (float)Math.Cos( Angle );
			float fSin	= (float)Math.Sin( Angle );
			Vector2D V	= this - Center;
			return Center + new Vector2D( V.x * fCos - V.y * fSin, V.x * fSin + V.y * fCos );
		}

		public static Vector2D operator + ( Vector2D A, Vector2D B )
		{
			return new Vector2D( A.x + B.x, A.y + B.y );
		}
		public static Vector2D operator - ( Vector2D A, Vector2D B )
		{
			return new Vector2D( A.x - B.x, A.y - B.y );
		}
		public static Vector2D operator * ( Vector2D V, float f )
		{
			return new Vector2D( V.x * f, V.y * f );
		}
		public static bool operator == ( Vector2D A, Vector2D B )
		{
			return A.x == B.x && A.y == B.y;
		}
		public static bool operator != ( Vector2D A, Vector2D B )
		{
			return !( A == B );
		}
		public override bool Equals( object o )
		{
			return o is Vector2D && this == (Vector2D)o;
		}
		public override int GetHashCode()
		{
			return x.GetHashCode() ^ y.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format( "{0}, {1}", x, y );
		}

		/// <summary>Two little-endian floats: x, y.</summary>
		public void ExportBinary( BinaryWriter kWriter )
		{
			kWriter.Write( x );
			kWriter.Write( y );
		}
		public void ImportBinary( BinaryReader kReader )
		{
			x = kReader.ReadSingle();
			y = kReader.ReadSingle();
		}
	}
}
