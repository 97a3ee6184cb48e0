using System;
using System.IO;
using System.Xml;

using GartaRa.Common.Utils;

namespace Belief.Math3D
{
	/// <summary>3D vector. A struct, so assignment copies the values.</summary>
	public struct Vector3D : ICloneable
	{
		public static readonly Vector3D	Zero		= CreateVector3D( 0, 0, 0 );
		public static readonly Vector3D	XAxis		= CreateVector3D( 1, 0, 0 );
		public static readonly Vector3D	YAxis		= CreateVector3D( 0, 1, 0 );
		public static readonly Vector3D	ZAxis		= CreateVector3D( 0, 0, 1 );
		public static readonly Vector3D	NegYAxis	= CreateVector3D( 0, -1, 0 );

		public float x;
		public float y;
		public float z;

		public Vector3D( float X, float Y, float Z )
		{
			x	= X;
			y	= Y;
			z	= Z;
		}
		public Vector3D( Vector3D V )
		{
			x	= V.x;
			y	= V.y;
			z	= V.z;
		}
		public static Vector3D CreateVector3D( float X, float Y, float Z )
		{
			return new Vector3D( X, Y, Z );
		}

		/// <summary>Right-handed: XAxis × YAxis = ZAxis.</summary>
		public static Vector3D Cross( Vector3D A, Vector3D B )
		{
			return new Vector3D( A.y * B.z - A.z * B.y, A.z * B.x - A.x * B.z, A.x * B.y - A.y * B.x );
		}
		public static float Dot( Vector3D A, Vector3D B )
		{
			return A.x * B.x + A.y * B.y + A.z * B.z;
		}

		public float GetMagnitude()
		{
			return (float)Math.Sqrt( GetMagnitudeSquared() );
		}
		public float GetMagnitudeSquared()
		{
			return x * x + y * y + z * z;
		}
		/// <summary>
		/// Returns a unit copy and leaves this unchanged. A zero vector gives NaN components.
		/// </summary>
		public Vector3D GetUnit()
		{
			return this / GetMagnitude();
		}
		public void Normalize()
		{
			this = GetUnit();
		}

		public void Add( Vector3D V )
		{
			x	+= V.x;
			y	+= V.y;
			z	+= V.z;
		}
		public void Subtract( Vector3D V )
		{
			x	-= V.x;
			y	-= V.y;
			z	-= V.z;
		}
		/// <summary>
		/// Replaces this with M × this, using only the upper 3x3 of M, so a position in M is
		/// ignored. Fits rotating directions.
		/// </summary>
		public void Multiply( Matrix M )
		{
			Vector3D V	= this;
			x	= M[0,0] * V.x + M[0,1] * V.y + M[0,2] * V.z;
			y	= M[1,0] * V.x + M[1,1] * V.y + M[1,2] * V.z;
			z	= M[2,0] * V.x + M[2,1] * V.y + M[2,2] * V.z;
		}
		/// <summary>
		/// As Multiply, then adds the position held in column 3 of M. Fits moving points.
		/// </summary>
		public void Transform( Matrix M )
		{
			Multiply( M );
			Add( M.Position );
		}

		public object Clone()
		{
			return new Vector3D( this );
		}

		public static Vector3D operator + ( Vector3D A, Vector3D B )
		{
			return new Vector3D( A.x + B.x, A.y + B.y, A.z + B.z );
		}
		public static Vector3D operator - ( Vector3D A, Vector3D B )
		{
			return new Vector3D( A.x - B.x, A.y - B.y, A.z - B.z );
		}
		public static Vector3D operator - ( Vector3D V )
		{
			return new Vector3D( -V.x, -V.y, -V.z );
		}
		public static Vector3D operator * ( Vector3D V, float f )
		{
			return new Vector3D( V.x * f, V.y * f, V.z * f );
		}
		/// <summary>Dot product.</summary>
		public static float operator * ( Vector3D A, Vector3D B )
		{
			return Dot( A, B );
		}
		public static Vector3D operator / ( Vector3D V, float f )
		{
			return new Vector3D( V.x / f, V.y / f, V.z / f );
		}

		public override string ToString()
		{
			return string.Format( "{0}, {1}, {2}", x, y, z );
		}

		/// <summary>
		/// Writes x, y and z as child elements, in the current culture's number format, as Matrix
		/// does.
		/// </summary>
		public void Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, "x", x.ToString() );
			XmlHelper.SafeReplaceValue( kParent, "y", y.ToString() );
			XmlHelper.SafeReplaceValue( kParent, "z", z.ToString() );
		}
		public void Unserialize( XmlNode kParent )
		{
			x = float.Parse( XmlHelper.GetTextValue( kParent, "x" ) );
			y = float.Parse( XmlHelper.GetTextValue( kParent, "y" ) );
			z = float.Parse( XmlHelper.GetTextValue( kParent, "z" ) );
		}

		/// <summary>Three little-endian floats: x, y, z.</summary>
		public void ExportBinary( BinaryWriter kWriter )
		{
			kWriter.Write( x );
			kWriter.Write( y );
			kWriter.Write( z );
		}
		public void ImportBinary( BinaryReader kReader )
		{
			x = kReader.ReadSingle();
			y = kReader.ReadSingle();
			z = kReader.ReadSingle();
		}
	}
}
