/*
 * Represents a quaternion as public w, x, y, z fields and converts it to and from rotation
 * matrices, angle-axis pairs and sets of three axes; FromAxes and ToAxes go through
 * FromRotationMatrix and ToRotationMatrix. Add, Multiply, Divide and the private inverses change
 * this instance. The operators copy their left operand through CreateQuaternion and then call
 * those methods, so both operands are left unchanged. Rotating a vector uses q·v·q⁻¹ with the full
 * inverse, which throws QuaternionNotInvertableException for a zero quaternion.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Belief.Math3D
{
	/// <summary>Class for unit quaternions.</summary>

	[StructLayout(LayoutKind.Sequential)]
	public class Quaternion : ICloneable
	{
		/// <summary>
		/// Zero has every component 0; Identity is w = 1 with a zero vector part.
		/// </summary>
		public static readonly Quaternion	Zero		= CreateQuaternion();
		public static readonly Quaternion	Identity	= CreateQuaternion( 1, 0, 0, 0 );

		public float w;
		public float x;
		public float y;
		public float z;

		/// <summary>
		/// Zero quartenion constructor
		/// </summary>
		public Quaternion()
		{
			w	= 0;
			x	= 0;
			y	= 0;
			z	= 0;
		}
		public Quaternion( float W, float X, float Y, float Z )
		{
			w	= W;
			x	= X;
			y	= Y;
			z	= Z;
		}
		public Quaternion( float[] Floats )
		{
			w	= Floats[0];
			x	= Floats[1];
			y	= Floats[2];
			z	= Floats[3];
		}
		public Quaternion( Quaternion q )
		{
			w	= q.w;
			x	= q.x;
			y	= q.y;
			z	= q.z;
		}
		public static Quaternion CreateQuaternion()
		{
			return new Quaternion();
		}
		public static Quaternion CreateQuaternion( float[] Floats )
		{
			return new Quaternion( Floats );
		}
		public static Quaternion CreateQuaternion( float W, float X, float Y, float Z )
		{
			return new Quaternion( W, X, Y, Z );
		}
		public static Quaternion CreateQuaternion( Quaternion Q )
		{
			return new Quaternion( Q );
		}

		/// <summary>
		/// Converts a 3x3 matrix to quaternion
		/// </summary>
		public void FromRotationMatrix( Matrix M )
		{
			float trace = M.GetTrace();
            float s;

            // On this branch, w comes from the square root, and x, y, z come from differences of
            // mirrored off-diagonal entries, each scaled by 0.5/s.
            if ( trace > 0 )
			{
				s	= (float)System.Math.Sqrt( trace + 1.0f );
				w	= 0.5f * s;
				s	= 0.5f / s;
	            
				x	= ( M[2, 1] - M[1, 2] ) * s;
	            y	= ( M[0, 2] - M[2, 0] ) * s;
	            z	= ( M[1, 0] - M[0, 1] ) * s;
			}
			else
			{
				// Otherwise picks i as the index of the largest of the first three diagonal
				// entries, and j, k as the next two in cyclic order; for example, i = 1 gives j =
				// 2 and k = 0. Component i comes from the square root, and the rest come from sums
				// and differences of entries scaled by 0.5/s.
				int[]		next = new int[] { 1, 2, 0 };
				int			i	 = 0;

				if ( M[1, 1] > M[0, 0] )
					i = 1;
				if ( M[2, 2] > M[i, i] )
					i = 2;

				int			j = next[i];
				int			k = next[j];
				
				s = (float)System.Math.Sqrt( M[i, i] - M[j, j] - M[k, k] + 1.0f );
				// xyz holds copies of the components so they can be indexed by i, j and k; the
				// results are written back to x, y and z at the end.
				float[]		xyz={ x, y, z };
				xyz[i] = 0.5f * s;
				s = 0.5f / s;
				w = ( M[k, j] - M[j, k] ) * s;
				xyz[j] = ( M[j, i] + M[i, j] ) * s;
				xyz[k] = ( M[k, i] + M[i, k] ) * s;
				x = xyz[0];
				y = xyz[1];
				z = xyz[2];
			}
		}

		/// <summary>
		/// Converts angle and axis to quaternion
		/// </summary>
		public void FromAngleAxis( float Angle, Vector3D Axis )
		{
			float magnitude = Axis.GetMagnitude();
			// Sets w = cos(Angle/2) and the vector part to sin(Angle/2) times Axis as given, with
			// Angle in radians. The result has unit length only if Axis does; for example, Angle =
			// π about (0,0,1) gives w ≈ 0 and z = 1.
			float halfAngle = 0.5f * Angle;
			float sin = (float)Math.Sin( halfAngle );
			w = (float)Math.Cos( halfAngle );
			x = sin * Axis.x;
			y = sin * Axis.y;
			z = sin * Axis.z;
		}

		public void FromAxes( Vector3D[] aAxis )
		{
			// Axis i becomes column i of the top three rows, mirroring ToAxes; all other entries
			// keep their identity values.
			Matrix	rot = new Matrix();

			for ( int row = 0; row < 3; row++ )
			{
				rot[0, row] = aAxis[row].x;
				rot[1, row] = aAxis[row].y;
				rot[2, row] = aAxis[row].z;
			}

			FromRotationMatrix( rot );
		}

		/// <summary>
		/// Converts a quaternion to a 3x3 rotation matrix
		/// </summary>
		public Matrix ToRotationMatrix()
		{
			// Fills only the upper-left 3x3 block, using products of the doubled components, and
			// leaves the rest at identity. The block is a pure rotation only for a unit
			// quaternion; for Identity every product is 0, so the block is identity.
			Matrix		rot	= new Matrix();

			float		x2	= 2.0f * x;
			float		y2	= 2.0f * y;
			float		z2	= 2.0f * z;

			float		wx	= x2 * w;
			float		wy	= y2 * w;
			float		wz	= z2 * w;
			float		xx	= x2 * x;
			float		xy	= y2 * x;
			float		xz	= z2 * x;
			float		yy	= y2 * y;
			float		yz	= z2 * y;
			float		zz	= z2 * z;

			rot[0,0] = 1 - (yy + zz );
			rot[0,1] = xy - wz;
			rot[0,2] = xz + wy;
			rot[1,0] = xy + wz;
			rot[1,1] = 1 - (xx + zz );
			rot[1,2] = yz - wx;
			rot[2,0] = xz - wy;
			rot[2,1] = yz + wx;
			rot[2,2] = 1 - (xx + yy );

			return rot;
		}

		/// <summary>
		/// Converts a quaternion to angle and axis
		/// </summary>
		public void ToAngleAxis( out float Angle, out Vector3D Axis )
		{
			// Angle is 2·acos(w) in radians and the axis is the normalized vector part; when the
			// vector part is zero, the angle is 0 and the axis defaults to X.
			float sqrLength = x * x + y * y + z * z;
			if ( sqrLength > 0 )
			{
				Angle = 2 * (float)System.Math.Acos( w );
				float invLength = 1 / (float)System.Math.Sqrt( sqrLength );
				Axis.x = x * invLength;
				Axis.y = y * invLength;
				Axis.z = z * invLength;
			}
			else  // No rotation
			{
				Angle	= 0;
				Axis.x	= 1;
				Axis.y	= 0;
				Axis.z	= 0;		
			}
		}

		public void ToAxes( Vector3D[] aAxis )
		{
			// Writes column i of the rotation matrix into aAxis[i], so aAxis needs at least three
			// entries.
			Matrix rot = ToRotationMatrix();

			for ( int row = 0; row < 3; row++ )
			{
				aAxis[row].x = rot[0, row];
				aAxis[row].y = rot[1, row];
				aAxis[row].z = rot[2, row];
			}
		}	

		/// <summary>
		/// Clone method
		/// </summary>
		public object Clone()
		{
			return new Quaternion( this );
		}

		/// <summary>Adds two quaternions</summary>
		public void Add( Quaternion Q )
		{
			w += Q.w;
			x += Q.x;
			y += Q.y;
			z += Q.z;
		}
		public void Subtract( Quaternion Q )
		{
			w -= Q.w;
			x -= Q.x;
			y -= Q.y;
			z -= Q.z;
		}

		/// <summary>Multiplies two quaternions</summary>
		public void Multiply( Quaternion Q )
		{
			// Hamilton product with this on the left; for example, (0,1,0,0)·(0,0,1,0), i times j,
			// gives qz = x·Q.y = 1, which is k. All four results are computed before any field is
			// assigned, because each formula uses the old components.
			float qw = w * Q.w - x * Q.x - y * Q.y - z * Q.z;
			float qx = w * Q.x + x * Q.w + y * Q.z - z * Q.y;
			float qy = w * Q.y + y * Q.w + z * Q.x - x * Q.z;
			float qz = w * Q.z + z * Q.w + x * Q.y - y * Q.x;

			w	= qw;
			x	= qx;
			y	= qy;
			z	= qz;
		}

		/// <summary>Multiplies a quaternions by a scalar</summary>
		public void Multiply( float f )
		{
            w	*= f;
            x	*= f;
            y	*= f;
            z	*= f;
		}

		/// <summary>Devides a quaternions by a scalar</summary>
		public void Divide( float f )
		{
			// Only an exact zero throws; very small divisors still divide.
			if ( f == 0 )
			{
				throw new DivideByZeroException( "Dividing quaternion by zero" );
			}

			w	/= f;
			x	/= f;
			y	/= f;
			z	/= f;
		}

		/// <summary>Returns the dot product of quaternions A and B</summary>
		public static float Dot( Quaternion A, Quaternion B )
		{
			return A.w * B.w + A.x * B.x + A.y * B.y + A.z * B.z ;
		}

		/// <summary>Returns the magnitude of the quaternion</summary>
		public float GetMagnitude()
		{
			return (float)System.Math.Sqrt( w * w + x * x + y * y + z * z );
		}
		/// <summary>Returns the magnitude squared of the quaternion</summary>
		public float GetMagnitudeSquared()
		{
			return w * w + x * x + y * y + z * z;
		}

		/// <summary>Inverses the quaternion, unless magnitude is zero in which it throws an exception</summary>
		private void Inverse()
		{
			// The inverse is the conjugate divided by the squared magnitude: w is scaled by
			// 1/|q|², and x, y and z by its negative.
			float Mag = GetMagnitudeSquared();
			if ( Mag > 0.0f )
			{
				float temp = 1.0f / Mag;
				w	*= temp;
				x	*= -temp;
				y	*= -temp;
				z	*= -temp;
			}
			else
			{
				throw new QuaternionNotInvertableException( "Quaternion " + this.ToString() + " is not invertable" );
			}
		}

		/// <summary>Inverses the quaternion completly</summary>
		private void UnitInverse()
		{
            // Conjugate only, which equals the inverse just when the magnitude is 1.
            x	= -x;
            y	= -y;
            z	= -z;
		}

		/// <summary>Returns the inverse of the quaternion</summary>	
		private Quaternion GetInverse()
		{
			Quaternion invq = CreateQuaternion( this );
			invq.Inverse();
			return invq;
		}

		/// <summary>Returns the completly inversed quaternion</summary>	
		private Quaternion GetUnitInverse()
		{
			Quaternion invq = CreateQuaternion( this );
			invq.UnitInverse();
			return invq;
		}


		/// <summary>Adds quaternions</summary>
		public static Quaternion operator + ( Quaternion Q1, Quaternion Q2 )
		{
			return CreateQuaternion(	Q1.w + Q2.w, 
										Q1.x + Q2.x,
										Q1.y + Q2.y,
										Q1.z + Q2.z );
		}

		/// <summary>Subtracts quaternions</summary>
		public static Quaternion operator - ( Quaternion Q1, Quaternion Q2 )
		{
			return new Quaternion(	Q1.w - Q2.w, 
				Q1.x - Q2.x,
				Q1.y - Q2.y,
				Q1.z - Q2.z );
		}

		/// <summary>Multiplies two quaternions</summary>
		public static Quaternion operator * ( Quaternion Q1, Quaternion Q2 )
		{
			// Copies Q1 first, so neither operand changes.
			Quaternion result = CreateQuaternion( Q1 );
			result.Multiply( Q2 );
			return result;
		}
		public static Quaternion operator * ( Quaternion Q, float f )
		{
			Quaternion result = CreateQuaternion( Q );
			result.Multiply( f );
			return result;
		}
		public static Quaternion operator / ( Quaternion Q, float f )
		{
			Quaternion result = CreateQuaternion( Q );
			result.Divide( f );
			return result;
		}

		/// <summary>Multiplies a quaternion by a vector</summary>
		public static Vector3D operator * ( Quaternion Q, Vector3D V )
		{
			// Embeds V as a pure quaternion, forms Q·v·Q⁻¹ and drops the w part of the result.
			// Because the full inverse is used, the scale of Q cancels; Q = (cos45°, 0, 0, sin45°)
			// maps (1,0,0) to (0,1,0).
			Quaternion qP = Q * CreateQuaternion( 0, V.x, V.y, V.z ) * Q.GetInverse();

			return Vector3D.CreateVector3D( qP.x, qP.y, qP.z );
		}
	}

	public class QuaternionNotInvertableException : ApplicationException
	{
		public QuaternionNotInvertableException( string msg ) : base( msg ) {}
	}
}
