/*
 * Approximates a definite integral of a caller-supplied function with Romberg's method: it refines
 * trapezoid estimates and extrapolates them. Every call shares one static two-row table sized by
 * Order. The static constructor sets Order to 5, Terminate drops the table, and Order must be set
 * again after Terminate before integrating.
 */
using System;
namespace Belief.Math3D
{
	//----------------------------------------
	// Methods
	//----------------------------------------
	public class Integration
	{
		static Integration( )
		{
			Initialize();
		}

		//----------------------------------------
		// Methods
		//----------------------------------------
		public static void Initialize( )
		{
			Order = 5;
		}

		public static void Terminate( )
		{
			Romberg = null;
		}

		public static uint Order
		{
			get{ return order; }
			// Setting Order reallocates the table, so it must be at least 1; order 5 ends with a
			// trapezoid estimate over 16 subintervals.
			set{ order = value; Romberg = new float[2,order]; }
		}

		public delegate float Function( float X, object Data );

		public static float RombergIntegration( float A, float B, Function Func, object Data )
		{
			float H;
			float Sum;
			float Pow;
			uint i;
			uint j;
			uint k;

			H = B - A;
			
			Romberg[0,0] = (0.5f) * H * (Func(A,Data) + Func(B,Data));

			// Each pass samples the k midpoints of step H, which halves the trapezoid step; row 0
			// keeps the previous row of estimates while row 1 builds the new one.
			for( i=2,k=1; i<=order; ++i,k*=2,H*=0.5f )
			{
				Sum = 0.0f;
				for( j=1; j<=k; ++j )
				{
					Sum += Func( A + ( H * ( j - (0.5f) )), Data );
				}
				Romberg[1,0] = (0.5f) * ( Romberg[0,0] + ( H * Sum ));

				// Richardson extrapolation with weights 4, 16, 64 and so on cancels error terms
				// one order at a time.
				for( j=1,Pow=4; j<i; ++j,Pow*=4 )
				{
					Romberg[1,j] = (( Pow * Romberg[1,j-1] ) - Romberg[0,j-1])
								 / ( Pow - 1 );
				}

				for( j=0; j<i; ++j )
				{
					Romberg[0,j] = Romberg[1,j];
				}
			}
			return Romberg[0,order-1];
		}

		//----------------------------------------
		// Data
		//----------------------------------------
		private static uint order;
		private static float[,] Romberg;
	};
}
