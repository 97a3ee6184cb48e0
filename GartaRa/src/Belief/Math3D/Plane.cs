using System;

namespace Belief.Math3D
{
	/// <summary>
	/// Plane of the points p with Dot(normal, p) = distance. Distance is the distance from the
	/// origin only when the normal has unit length.
	/// </summary>
	public class Plane
	{
		/// <summary>Zero normal: a placeholder that no line meets.</summary>
		public static readonly Plane	Zero	= new Plane( Vector3D.Zero, 0 );

		Vector3D						normal;
		float							distance;

		/// <summary>Plane through Point, facing Axis.</summary>
		public Plane( Vector3D Axis, Vector3D Point )
		{
			normal		= Axis;
			distance	= Vector3D.Dot( Axis, Point );
		}
		public Plane( Vector3D Axis, float Distance )
		{
			normal		= Axis;
			distance	= Distance;
		}
		/// <summary>
		/// Plane through three points, with the unit normal that Polygon3D.GetNormal gives.
		/// </summary>
		public Plane( Vector3D A, Vector3D B, Vector3D C ) : this( Vector3D.Cross( C - B, A - B ).GetUnit(), A )
		{
		}

		/// <summary>
		/// True when the segment from start to end touches or crosses the plane, and does not lie
		/// in it.
		/// </summary>
		public bool IsIntersection( Vector3D start, Vector3D end )
		{
			float s = Vector3D.Dot( normal, start ) - distance;
			float e = Vector3D.Dot( normal, end ) - distance;
			return s * e <= 0 && s != e;
		}

		/// <summary>
		/// Where the line through start and end meets the plane; the point may lie beyond end.
		/// Check IsIntersection first: a line parallel to the plane gives no number.
		/// </summary>
		public Vector3D GetIntersection( Vector3D start, Vector3D end )
		{
			float s = Vector3D.Dot( normal, start ) - distance;
			float e = Vector3D.Dot( normal, end ) - distance;
			return start + ( end - start ) * ( s / ( s - e ) );
		}
	}
}
