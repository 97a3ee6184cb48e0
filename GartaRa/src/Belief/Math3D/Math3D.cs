using System;

namespace Belief.Math3D
{
	/// <summary>
	/// Helpers. The class shares the namespace's name, so that Math3D.Swap binds to it inside
	/// Belief.Math3D.
	/// </summary>
	public class Math3D
	{
		public static void Swap( ref float a, ref float b )
		{
			float t	= a;
			a		= b;
			b		= t;
		}
		public static double DegToRad( double Deg )
		{
			return Deg * Math.PI / 180.0;
		}
		public static double RadToDeg( double Rad )
		{
			return Rad * 180.0 / Math.PI;
		}
	}
}
