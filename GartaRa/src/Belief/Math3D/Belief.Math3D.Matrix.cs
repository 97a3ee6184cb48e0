/*
 * Stores a 4x4 float matrix in a 16-entry row-major array, where entry (row, column) sits at index
 * row*4+column, and offers multiply, add, divide, scale and transpose alongside determinant and
 * trace. The upper-left 3x3 block holds three axis columns and column 3 holds a position; the
 * XVector, YVector, ZVector and Position properties read and write these through ColumnToVector
 * and VectorToColumn. Binary import and export go through those properties and carry twelve
 * floats, the top three rows, while XML serialization carries only the nine rotation entries.
 * Methods such as Multiply, Scale and Transpose change this instance, while GetTranspose and the
 * CreateMatrix overloads return new ones.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;

using GartaRa.Common.Utils;

namespace Belief.Math3D
{
	/// <summary>Transformation matrix class</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class Matrix
	{
		/// <summary>
		/// Identity comes from the parameterless constructor, and Zero fills all 16 entries with 0.
		/// </summary>
		public static readonly Matrix	Identity	= CreateMatrix();
		public static readonly Matrix	Zero		= CreateMatrix( 0 );

		/// <summary>
		/// Row-major storage: entry (row, column) is at row*4+column, so (2,1) is index 9 and the
		/// position column is indices 3, 7 and 11.
		/// </summary>
		float[]							elements = new float[16];

		/// <summary>
		/// Starts as identity, so CreateMatrix and CreateMatrixDiagonal leave any entry they do not
		/// set at its identity value.
		/// </summary>
		public Matrix()
		{
			SetToIdentity();
		}
		/// <summary>
		/// Copies the values, so later changes to M do not affect this matrix.
		/// </summary>
		public Matrix( Matrix M )
		{
			M.elements.CopyTo( elements, 0 );
		}
		/// <summary>
		/// Takes the first 16 floats in row-major order; a shorter array throws
		/// IndexOutOfRangeException and any extra entries are ignored.
		/// </summary>
		public Matrix( float[] Floats )
		{
			for ( int i = 0 ; i < 16 ; i++ )
				elements[i] = Floats[i];
		}
		/// <summary>
		/// Arguments are in row-major order, with mRC meaning row R, column C.
		/// </summary>
		public Matrix(	float m00, float m01, float m02, float m03,
						float m10, float m11, float m12, float m13,
						float m20, float m21, float m22, float m23,
						float m30, float m31, float m32, float m33 )
		{
			elements[0] = m00;		elements[1] = m01;		elements[2] = m02;		elements[3] = m03;		
			elements[4] = m10;		elements[5] = m11;		elements[6] = m12;		elements[7] = m13;		
			elements[8] = m20;		elements[9] = m21;		elements[10] = m22;		elements[11] = m23;	
			elements[12] = m30;		elements[13] = m31;		elements[14] = m32;		elements[15] = m33;	
		}
		public static Matrix CreateMatrix()
		{
			Matrix M	= new Matrix();
			return M;
		}
		public static Matrix CreateMatrix( Matrix M )
		{
			return new Matrix( M );
		}

		/// <summary>
		/// Every entry becomes f, the diagonal included; Zero uses f = 0.
		/// </summary>
		public static Matrix CreateMatrix( float f )
		{
			Matrix M	= new Matrix();
			for ( int i = 0 ; i < 16 ; i++ )
				M.elements[i] = f;
			return M;		
		}
		/// <summary>
		/// Starts from identity and overwrites the four diagonal entries with Floats[0..3], so
		/// off-diagonal entries stay 0; {2,3,4,1} gives scales 2, 3 and 4 on the three axes.
		/// </summary>
		public static Matrix CreateMatrixDiagonal( float[] Floats )
		{
			Matrix M			= new Matrix();
			M[ 0, 0 ]			= Floats[0];
			M[ 1, 1 ]			= Floats[1];
			M[ 2, 2 ]			= Floats[2];
			M[ 3, 3 ]			= Floats[3];
			return M;
		}

		public void SetToIdentity()
		{
			elements[ 0] = 1;		elements[ 1] = 0;		elements[ 2] = 0;		elements[ 3] = 0;
			elements[ 4] = 0;		elements[ 5] = 1;		elements[ 6] = 0;		elements[ 7] = 0;
			elements[ 8] = 0;		elements[ 9] = 0;		elements[10] = 1;		elements[11] = 0;
			elements[12] = 0;		elements[13] = 0;		elements[14] = 0;		elements[15] = 1;
		}
		/// <summary>
		/// Flat access by row-major index 0..15, using the same numbering as elements.
		/// </summary>
		public float this[int index]   
		{
			get
			{
				return (elements[index]);
			}
				
			set
			{
				elements[index] = value;
			}
				
		}
		public float this[int row, int column]
		{
			get
			{
				return elements[row*4+column];
			}
			set
			{
				elements[row*4+column] = value;
			}
		}
		/// <summary>
		/// Replaces this with this × M, with this on the left: new entry (r, c) is row r of the old
		/// values dotted with column c of M. temp keeps the old values because elements is
		/// overwritten one entry at a time.
		/// </summary>
		public void Multiply( Matrix M )
		{
			float [] temp	= (float[])elements.Clone();
			float [] t2		= M.elements;

			elements[ 0] = temp[ 0] * t2[ 0] + temp[ 1] * t2[ 4] + temp[ 2] * t2[ 8] + temp[ 3] * t2[12];
			elements[ 1] = temp[ 0] * t2[ 1] + temp[ 1] * t2[ 5] + temp[ 2] * t2[ 9] + temp[ 3] * t2[13];
			elements[ 2] = temp[ 0] * t2[ 2] + temp[ 1] * t2[ 6] + temp[ 2] * t2[10] + temp[ 3] * t2[14];
			elements[ 3] = temp[ 0] * t2[ 3] + temp[ 1] * t2[ 7] + temp[ 2] * t2[11] + temp[ 3] * t2[15];
			elements[ 4] = temp[ 4] * t2[ 0] + temp[ 5] * t2[ 4] + temp[ 6] * t2[ 8] + temp[ 7] * t2[12];
			elements[ 5] = temp[ 4] * t2[ 1] + temp[ 5] * t2[ 5] + temp[ 6] * t2[ 9] + temp[ 7] * t2[13];
			elements[ 6] = temp[ 4] * t2[ 2] + temp[ 5] * t2[ 6] + temp[ 6] * t2[10] + temp[ 7] * t2[14];
			elements[ 7] = temp[ 4] * t2[ 3] + temp[ 5] * t2[ 7] + temp[ 6] * t2[11] + temp[ 7] * t2[15];
			elements[ 8] = temp[ 8] * t2[ 0] + temp[ 9] * t2[ 4] + temp[10] * t2[ 8] + temp[11] * t2[12];
			elements[ 9] = temp[ 8] * t2[ 1] + temp[ 9] * t2[ 5] + temp[10] * t2[ 9] + temp[11] * t2[13];
			elements[10] = temp[ 8] * t2[ 2] + temp[ 9] * t2[ 6] + temp[10] * t2[10] + temp[11] * t2[14];
			elements[11] = temp[ 8] * t2[ 3] + temp[ 9] * t2[ 7] + temp[10] * t2[11] + temp[11] * t2[15];
			elements[12] = temp[12] * t2[ 0] + temp[13] * t2[ 4] + temp[14] * t2[ 8] + temp[15] * t2[12];
			elements[13] = temp[12] * t2[ 1] + temp[13] * t2[ 5] + temp[14] * t2[ 9] + temp[15] * t2[13];
			elements[14] = temp[12] * t2[ 2] + temp[13] * t2[ 6] + temp[14] * t2[10] + temp[15] * t2[14];
			elements[15] = 1;
		}

		/// <summary>
		/// Adds M entry by entry, all 16 of them.
		/// </summary>
		public void Add( Matrix M )
		{
			for ( int i = 0 ; i < 16 ; i++ )
				elements[i] += M.elements[i];
		}
		/// <summary>
		/// Divides all 16 entries by f.
		/// </summary>
		public void Divide( float f )
		{
			// Float division, so f = 0 yields infinities or NaN rather than an exception, unlike
			// Quaternion.Divide.
			for ( int i = 0 ; i < 16 ; i++ )
				elements[i] /= f;
		}
		
		/// <summary>
		/// Multiplies the first three entries of rows 0, 1 and 2 by X, Y and Z respectively, which
		/// left-multiplies the 3x3 block by diag(X, Y, Z); the position column and row 3 are
		/// untouched. On identity, Scale(2,3,4) gives a diagonal of 2, 3, 4, 1.
		/// </summary>
		public void Scale( float X, float Y, float Z )
		{
			elements[ 0] *= X; elements[ 1] *= X; elements[ 2] *= X;
			elements[ 4] *= Y; elements[ 5] *= Y; elements[ 6] *= Y;
			elements[ 8] *= Z; elements[ 9] *= Z; elements[10] *= Z;
		}
		public void Scale( Vector3D V )
		{
			Scale( V.x, V.y, V.z );
		}
		
		/// <summary>
		/// Compares each entry on or below the diagonal with its mirror using exact float equality,
		/// so any rounding difference, however small, makes it false.
		/// </summary>
		public bool IsSymmetric
		{
			get
			{
				for ( int row = 0; row < 4; row++ )
				{
					for ( int col = 0; col <= row; col++ )
					{
						if ( this[row,col] != this[col,row] )
							return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Swaps the six mirrored off-diagonal pairs in place and leaves the diagonal as it is; for
		/// example, index 1 (0,1) trades places with index 4 (1,0).
		/// </summary>
		public void Transpose()
		{
			Math3D.Swap( ref elements[1], ref elements[4] );
			Math3D.Swap( ref elements[2], ref elements[8] );
			Math3D.Swap( ref elements[3], ref elements[12] );
			Math3D.Swap( ref elements[6], ref elements[9] );
			Math3D.Swap( ref elements[7], ref elements[13] );
			Math3D.Swap( ref elements[11], ref elements[14] );
		}

		public Matrix GetTranspose()
		{
			Matrix M = CreateMatrix( this );
			M.Transpose();
			return M;
		}

		/// <summary>
		/// Copies the 3x3 matrix left after deleting Row and Column into Temp in row-major order,
		/// then returns its determinant by expansion along Temp's first row. No cofactor sign is
		/// applied, so GetDeterminant supplies the signs itself.
		/// </summary>
		public float GetMinor( int Row, int Column )
		{
			float[] Temp = new float[9];

			// extract sub matrix
			int Index = 0;
			for ( int R=0; R<4; R++ )
			{
				if ( R != Row )
				{
					for ( int C=0; C<4; C++ )
					{
						if ( C != Column )
						{
							Temp[Index] = elements[R*4+C];
							Index++;
						}
					}
				}
			}

			float m = Temp[0] * ( Temp[4] * Temp[8] - Temp[5] * Temp[7] );
			m -= Temp[1] * ( Temp[3] * Temp[8] - Temp[5] * Temp[6] );
			m += Temp[2] * ( Temp[3] * Temp[7] - Temp[4] * Temp[6] );
			return m;
		}
		/// <summary>
		/// Laplace expansion along row 0, with signs +, -, +, - on the minors; for identity only
		/// the first term survives, 1 × GetMinor(0,0) = 1.
		/// </summary>
		public float GetDeterminant()
		{
			float det = elements[0] * GetMinor( 0, 0 );
			det -= elements[1] * GetMinor( 0, 1 );
			det += elements[2] * GetMinor( 0, 2 );
			det -= elements[3] * GetMinor( 0, 3 );
			return det;
		}

		/// <summary>
		/// Sums all four diagonal entries, including (3,3), so identity gives 4.
		/// </summary>
		public float GetTrace()
		{
			return elements[0] + elements[5] + elements[10] + elements[15]; 
		}

		// Mostly to be used with orthonormal matrices...
		public Vector3D XVector
		{
			// Columns 0, 1 and 2 are read from and written to rows 0..2 only; row 3 is never
			// touched by these properties.
			get
			{
				return ColumnToVector( 0 );
			}
			set
			{
				VectorToColumn( 0, value );
			}
		}
		public Vector3D YVector
		{
			get
			{
				return ColumnToVector( 1 );
			}
			set
			{
				VectorToColumn( 1, value );
			}
		}
		public Vector3D ZVector
		{
			get
			{
				return ColumnToVector( 2 );
			}
			set
			{
				VectorToColumn( 2, value );
			}
		}
		/// <summary>
		/// Column 3 of the top three rows, i.e. indices 3, 7 and 11.
		/// </summary>
		public Vector3D Position
		{
			get
			{
				return ColumnToVector( 3 );
			}
			set
			{
				VectorToColumn( 3, value );
			}
		}

		/// <summary>
		/// Builds a new vector from rows 0..2 of column col, so changing the returned vector does
		/// not change the matrix; writes go through VectorToColumn instead.
		/// </summary>
		private Vector3D ColumnToVector( int col )
		{
			Vector3D	temp	= new Vector3D();
			temp.x	= this[0, col];
			temp.y	= this[1, col];
			temp.z	= this[2, col];
			return temp;
		}
		private void VectorToColumn( int col, Vector3D vector )
		{
			this[0, col]	= vector.x;
			this[1, col]	= vector.y;
			this[2, col]	= vector.z;
		}

		/// <summary>
		/// Y comes from asin of entry (0,2), and X and Z come from atan2 over entries of column 2
		/// and row 0. Because asin stays within ±π/2, the first branch covers Y strictly inside
		/// that range. The other two cover Y at -π/2 or π/2, where only the difference or the sum
		/// of X and Z is fixed, so Z is set to 0 and X takes the whole amount. For identity all
		/// three angles come out 0.
		/// </summary>
		public void ToXYZAngles(out float fXangle, out float fYangle, out float fZangle)
		{
			float MIN = ((float)Math.PI / 2.0f);
			fYangle = (float)Math.Asin((double)this[0, 2]);
			if (fYangle < MIN)
			{
				if (fYangle > -MIN)
				{
					fXangle = (float)Math.Atan2((double)(-this[1, 2]), (double)this[2, 2]);
					fZangle = (float)Math.Atan2((double)(-this[0, 1]), (double)this[0, 0]);
				}
				else // WARNING. Not unique. XA - ZA = -atan2(m[1][0],m[1][1])
				{
					float fRmY = (float)Math.Atan2((double)this[1, 0], (double)this[1, 1]);
					fZangle = 0.0f;  // any angle works
					fXangle = fZangle-fRmY;
				}
			}
			else // WARNING. Not unique. XA + ZA = atan2(m[1][0],m[1][1])
			{
				float fRpY = (float)Math.Atan2((double)this[1, 0], (double)this[1, 1]);
				fZangle = 0.0f;  // any angle works
				fXangle = fRpY - fZangle;
			}
		}

		/// <summary>
		/// Returns the backing array itself rather than a copy, so writes through it change the
		/// matrix.
		/// </summary>
		public static explicit operator float[] ( Matrix M ) 
		{
			return M.elements;
		}	

		/// <summary>
		/// Produces four bracketed rows separated by newlines; += on the initial null string
		/// concatenates onto an empty string.
		/// </summary>
		public override string ToString()
		{
			string r = null;
			r	+= string.Format( "[ {0}, {1}, {2}, {3} ]\n", elements[0],	elements[1], elements[ 2], elements[ 3] );
			r	+= string.Format( "[ {0}, {1}, {2}, {3} ]\n", elements[4],	elements[5], elements[ 6], elements[ 7] );
			r	+= string.Format( "[ {0}, {1}, {2}, {3} ]\n", elements[8],	elements[9], elements[10], elements[11] );
			r	+= string.Format( "[ {0}, {1}, {2}, {3} ]",	 elements[12],	elements[13], elements[14], elements[15] );
			return r;
		}

		/// <summary>
		/// Writes only the nine upper-left 3x3 entries, as values m00..m22 under kParent; the
		/// position column and row 3 are not stored. ToString here and float.Parse in Unserialize
		/// both use the current culture.
		/// </summary>
		public void Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, "m00", this[0,0].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m01", this[0,1].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m02", this[0,2].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m10", this[1,0].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m11", this[1,1].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m12", this[1,2].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m20", this[2,0].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m21", this[2,1].ToString() );
			XmlHelper.SafeReplaceValue( kParent, "m22", this[2,2].ToString() );
		}

		/// <summary>
		/// Reads back the nine entries written by Serialize and leaves the other seven unchanged;
		/// float.Parse throws on text it cannot parse.
		/// </summary>
		public void Unserialize( XmlNode kParent )
		{
			this[0,0] = float.Parse( XmlHelper.GetTextValue( kParent, "m00" ) );
			this[0,1] = float.Parse( XmlHelper.GetTextValue( kParent, "m01" ) );
			this[0,2] = float.Parse( XmlHelper.GetTextValue( kParent, "m02" ) );
			this[1,0] = float.Parse( XmlHelper.GetTextValue( kParent, "m10" ) );
			this[1,1] = float.Parse( XmlHelper.GetTextValue( kParent, "m11" ) );
			this[1,2] = float.Parse( XmlHelper.GetTextValue( kParent, "m12" ) );
			this[2,0] = float.Parse( XmlHelper.GetTextValue( kParent, "m20" ) );
			this[2,1] = float.Parse( XmlHelper.GetTextValue( kParent, "m21" ) );
			this[2,2] = float.Parse( XmlHelper.GetTextValue( kParent, "m22" ) );
		}

		/// <summary>
		/// Reads twelve floats, row by row for rows 0..2; each row gives the X-axis, Y-axis and
		/// Z-axis components, then the position component. They are placed through the column
		/// properties, and row 3 is then reset to 0, 0, 0, 1 because the stream carries no fourth
		/// row.
		/// </summary>
		public void ImportBinary( BinaryReader kReader )
		{
			Vector3D x, y, z, pos;
			x.x = kReader.ReadSingle();
			y.x = kReader.ReadSingle();
			z.x = kReader.ReadSingle();
			pos.x = kReader.ReadSingle();
			x.y = kReader.ReadSingle();
			y.y = kReader.ReadSingle();
			z.y = kReader.ReadSingle();
			pos.y = kReader.ReadSingle();
			x.z = kReader.ReadSingle();
			y.z = kReader.ReadSingle();
			z.z = kReader.ReadSingle();
			pos.z = kReader.ReadSingle();

			XVector = x;
			YVector = y;
			ZVector = z;
			Position = pos;
			this[3,0] = this[3,1] = this[3,2] = 0;
			this[3,3] = 1;
		}

		/// <summary>
		/// Writes the same twelve floats in the same order that ImportBinary reads them, so a round
		/// trip restores rows 0..2 and brings row 3 back as 0, 0, 0, 1.
		/// </summary>
		public void ExportBinary( BinaryWriter kWriter )
		{
			kWriter.Write( XVector.x );
			kWriter.Write( YVector.x );
			kWriter.Write( ZVector.x );
			kWriter.Write( Position.x );
			kWriter.Write( XVector.y );
			kWriter.Write( YVector.y );
			kWriter.Write( ZVector.y );
			kWriter.Write( Position.y );
			kWriter.Write( XVector.z );
			kWriter.Write( YVector.z );
			kWriter.Write( ZVector.z );
			kWriter.Write( Position.z );
		}
	}
}
