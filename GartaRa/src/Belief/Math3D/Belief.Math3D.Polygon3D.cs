/*
 * Holds an ordered list of 3D points and derives a unit normal and a Plane from the first three of
 * them; neither GetNormal nor GetPlane looks at any further points. With fewer than three points,
 * GetNormal returns a zero vector while GetPlane throws PlaneUndefinedException.
 */
using System;

namespace Belief.Math3D
{
	/// <summary>Class representing a 3D polygon</summary>
	public class Polygon3D
	{		
		protected Vector3DCollection points = new Vector3DCollection();

		#region De\Constructor
		public Polygon3D()
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Clones each point into a new Polygon3D, so the copy shares no point objects with this
		/// one.
		/// </summary>
		public virtual Polygon3D Clone()
		{
			Polygon3D poly = new Polygon3D();
			for ( int i = 0; i < points.Count; i++ )
			{
				poly.points.Add( (Vector3D)points[i].Clone() );
			}
			return poly;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Returns the live collection, so callers add or remove points on it directly.
		/// </summary>
		public Vector3DCollection Points
		{
			get
			{
				return points;
			}
		}
		
		public Vector3D GetNormal()
		{
			if	( points.Count >=3 )
				return Vector3D.Cross( points[2] - points[1], points[0] - points[1] ).GetUnit();
			else
				return Vector3D.Zero;
		}
		
		public Plane GetPlane()
		{
			if ( points.Count < 3 )
				throw new PlaneUndefinedException( "verticies in polygon are less than 3." );
			else
			{
				Plane plane = new Plane( points[0], points[1], points[2] );
				return plane;
			}

		}

		public int Count
		{
			get
			{
				return points.Count;
			}
		}
		#endregion
	}

	public class PlaneUndefinedException : ApplicationException
	{
		public PlaneUndefinedException( string msg ) : base( msg ) {}
	}	
}
