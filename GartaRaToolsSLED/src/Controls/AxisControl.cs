using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// This is the object good for controling the axis lines.
	/// </summary>
	public class AxisControl
	{
		/// <summary>
		/// NONE means no axis is picked; X, Y and Z are 1 to 3.
		/// </summary>
		public enum Axis
		{
			NONE = 0,
			X = 1,
			Y = 2,
			Z = 3
		};

		//this is the line group that we will reside within.
		private GameLineGroup m_kLineGroup;

		private GameLine XAxisLine;
		private GameLine YAxisLine;
		private GameLine ZAxisLine;
		private GameObject AttachedObject;

		/// <summary>
		/// Half-length of each axis line, also used to scale the picking tolerance.
		/// </summary>
		private float m_fGroupRadius = 0.0f;

		/// <summary>
		/// When set, Update only rotates the guides and leaves their position where it was.
		/// </summary>
		private bool m_bPositionLock = false;

		private GameWorld		m_kWorld = null;

		private Axis m_SelectedAxis = Axis.NONE;
		public bool PositionLock
		{
			get{return m_bPositionLock;}
			set{m_bPositionLock = value;}
		}
		public Matrix Rotation
		{
			get{return m_kLineGroup.Rotation;}
		}
		public Vector3D Position
		{
			get{return m_kLineGroup.Position;}
		}

		public GameWorld World
		{
			get{return m_kWorld;}
		}

		public AxisControl(GameWorld kWorld)
		{
			//hook us up to our parent line system
			m_kWorld = kWorld;
			
			World.SelectionChange += new EventHandler(OnSelectionChanged);
			World.UpdatingObject += new ObjectEventHandler(OnObjectUpdate);
		}

		public Axis SelectedAxis
		{
			get{return m_SelectedAxis;}
		}
		
		/// <summary>
		/// Guides attach to the first selected object, using its radius. With several objects, the
		/// radius becomes 1.5 times the farthest distance from their mean position, if that is
		/// larger. For example, objects at x=0 and x=10 give a mean of 5 and a radius of 7.5, so
		/// with a first-object radius of 3 the lines run from -7.5 to 7.5.
		/// </summary>
		public void OnSelectionChanged(object source, EventArgs e)
		{
			//if we have an object already then remove the
			//line group
			if(AttachedObject != null)
			{
				World.DeleteLineGroup(m_kLineGroup);
			}
			AttachedObject = null;

			//now create new stuff
			if (World.SelectedObjects.Count>0)
			{
				AttachedObject = (GameObject)World.SelectedObjects[0];

				float fRadius = m_fGroupRadius = AttachedObject.Radius;


                if ( World.SelectedObjects.Count > 1 )
                {
                    Vector3D vec = Vector3D.Zero;

                    foreach ( GameObject obj in World.SelectedObjects )
                        vec += obj.Position;

                    vec /= World.SelectedObjects.Count;

                    float maxMag = 0;
                    foreach ( GameObject obj in World.SelectedObjects )
                    {
                        Vector3D offset = obj.Position - vec;
                        // Squared lengths are compared so that only one square root is taken,
                        // after the loop.
                        float mag = offset.GetMagnitudeSquared();
                        if ( mag > maxMag )
                            maxMag = mag;
                    }

                    float newRadius = (float)Math.Sqrt(maxMag) * 1.5f;

                    if ( newRadius > fRadius )
                        fRadius = m_fGroupRadius = fRadius = newRadius;
                }


				// Lines are built in the group's local space around the origin; Update places and
				// rotates the group.
				m_kLineGroup = World.CreateLineGroup();
				
				// These starting colours are replaced by the Update call below.
				XAxisLine = m_kLineGroup.AddLine(new Vector3D(-fRadius, 0.0f, 0.0f), 
										  new Vector3D(fRadius, 0.0f, 0.0f), 
										  new Color4((byte)0, (byte)0, (byte)0, (byte)255), 
										  new Color4((byte)0, (byte)0, (byte)0, (byte)255));
				YAxisLine = m_kLineGroup.AddLine(new Vector3D(0.0f, -fRadius, 0.0f), 
										  new Vector3D(0.0f, fRadius, 0.0f), 
										  new Color4((byte)0, (byte)255, (byte)0, (byte)255), 
										  new Color4((byte)0, (byte)255, (byte)0, (byte)255));
				ZAxisLine = m_kLineGroup.AddLine(new Vector3D(0.0f, 0.0f, -fRadius), 
										  new Vector3D(0.0f, 0.0f, fRadius), 
										  new Color4((byte)0, (byte)0, (byte)255, (byte)255), 
										  new Color4((byte)0, (byte)0, (byte)255, (byte)255));

				Update();
			}

			// Renders even with nothing selected, so removed guides also disappear from the view.
			World.RenderAllCameras();
		}

		public void OnObjectUpdate(object source, ObjectEventArgs e)
		{
			//if we have an attached object and that object is being modified
			//then update our positions and orientation too
			if(AttachedObject != null && e.m_kObjects.Contains(AttachedObject))
			{
				Update();
			}
		}

		/// <summary>
		/// Called only while something is selected and the lines exist, since it divides by the
		/// selection count. Normal colours are red, green and blue, and the picked axis turns
		/// yellow. Position and rotation are the mean of the selected objects.
		/// </summary>
		protected void Update()
		{
			//reset all the colors to there normal state
			XAxisLine.StartColor = XAxisLine.EndColor = new Color4((byte)255, (byte)0, (byte)0, (byte)255);
			YAxisLine.StartColor = YAxisLine.EndColor = new Color4((byte)0, (byte)255, (byte)0, (byte)255);
			ZAxisLine.StartColor = ZAxisLine.EndColor = new Color4((byte)0, (byte)0, (byte)255, (byte)255);
			
			switch(SelectedAxis)
			{
				case Axis.X:
					XAxisLine.StartColor = XAxisLine.EndColor = new Color4((byte)255, (byte)255, (byte)0, (byte)255);
					break;
				case Axis.Y:
					YAxisLine.StartColor = YAxisLine.EndColor = new Color4((byte)255, (byte)255, (byte)0, (byte)255);
					break;
				case Axis.Z:
					ZAxisLine.StartColor = ZAxisLine.EndColor = new Color4((byte)255, (byte)255, (byte)0, (byte)255);
					break;
				default:
					break;
			}


			XAxisLine.Update();
			YAxisLine.Update();
			ZAxisLine.Update();

			Vector3D position = new Vector3D(Vector3D.Zero);
			Matrix rotation = new Matrix(Matrix.Zero);
			
			//average all the position vectors together 
			//and average all the rotations together
			foreach(GameObject kObject in World.SelectedObjects)
			{
				position += kObject.Position;
				// Rotation matrices are averaged element by element; identical rotations average
				// to that same rotation.
				rotation.Add(kObject.Rotation);
			}

			position /= World.SelectedObjects.Count;
			rotation.Divide((float)World.SelectedObjects.Count);

			if(!m_bPositionLock)
			{
				m_kLineGroup.Position = position;
			}
			m_kLineGroup.Rotation = rotation;

			//wait for the change to take
			m_kLineGroup.Update();
		}

		//the start and end param should be in world space.
		public void SetSelectedRotationAxis(Vector3D start, Vector3D end)
		{
			Axis OldAxis = m_SelectedAxis;
			m_SelectedAxis = Axis.NONE;
			bool x, y, z;

			Vector3D xVec = Rotation.XVector;
			Plane xPlane = new Plane(xVec, Position);

			Vector3D yVec = Rotation.YVector;
			Plane yPlane = new Plane(yVec, Position);

			Vector3D zVec = Rotation.ZVector;
			Plane zPlane = new Plane(zVec, Position);

			//since we aren't snapping to occurances when we are dealing with planes as the rest tests will tell us.
			x = xPlane.IsIntersection(start, end);
			Vector3D xx = Vector3D.Zero;
			if(x)
				xx = xPlane.GetIntersection(start, end);			
			
			y = yPlane.IsIntersection(start, end);
			Vector3D yy = Vector3D.Zero;
			if(y)
				yy = yPlane.GetIntersection(start, end);			
							
			z = zPlane.IsIntersection(start, end);
			Vector3D zz = Vector3D.Zero;
			if(z)
				zz = zPlane.GetIntersection(start, end);			

			// Starts very large, so the first valid distance always wins.
			float testDist = 1e+36f;

			//now check that proper distances to find the nearest ring to the intersection
			Vector3D pos = Position;

			Vector3D s = pos - xVec*m_fGroupRadius;
			Vector3D e = pos + xVec*m_fGroupRadius;
            if(z)
            {
                float zDist = DistanceToLine(s, e, zz);
                if(zDist != -1.0f && zDist < testDist)
                {
                    m_SelectedAxis = Axis.X;
                    testDist = zDist;
                }
            }

			if(y)
			{
				float yDist = DistanceToLine(s, e, yy);
				if(yDist != -1.0f && yDist < testDist)
				{
					m_SelectedAxis = Axis.X;
					testDist = yDist;
				}
			}
			

			s = pos - yVec*m_fGroupRadius;
			e = pos + yVec*m_fGroupRadius;
			if(z)
			{
				float zDist = DistanceToLine(s, e, zz);
				if(zDist != -1.0f && zDist < testDist)
				{
					m_SelectedAxis = Axis.Y;
					testDist = zDist;
				}
			}
			if(x)
			{
				float xDist = DistanceToLine(s, e, xx);
				if(xDist != -1.0f && xDist < testDist)
				{
					m_SelectedAxis = Axis.Y;
					testDist = xDist;
				}
			}

			s = pos - zVec*m_fGroupRadius;
			e = pos + zVec*m_fGroupRadius;
			if(y)
			{
				float yDist = DistanceToLine(s, e, yy);
				if(yDist != -1.0f && yDist < testDist)
				{
					m_SelectedAxis = Axis.Z;
					testDist = yDist;
				}
			}
			if(x)
			{
				float xDist = DistanceToLine(s, e, xx);
				if(xDist != -1.0f && xDist < testDist)
				{
					m_SelectedAxis = Axis.Z;
					testDist = xDist;
				}
			}

			//if the picking is too far away from the arc then
			//don't intersect
			if(testDist > (m_fGroupRadius*.1f)*(m_fGroupRadius*.1f))
			{
				m_SelectedAxis = Axis.NONE;
			}

			// Recolours and redraws only when the picked axis actually changes.
			if(OldAxis != SelectedAxis)
			{
			  Update();
			  World.RenderAllCameras();
			}
		}

		/// <summary>
		/// Returns the squared distance from point to its projection on the line through start and
		/// end, or -1 when point is not strictly between the ends on any coordinate. For start
		/// (-2,0,0), end (2,0,0) and point (1,3,0), t = 12/16 = 0.75, the projection is (1,0,0) and
		/// the result is 9. A zero-length line fails the test, so it never divides by zero.
		/// </summary>
		private float DistanceToLine(Vector3D start, Vector3D end, Vector3D point)
		{
			if( ((point.x > start.x && point.x < end.x) || (point.x > end.x && point.x < start.x)) ||
				((point.y > start.y && point.y < end.y) || (point.y > end.y && point.y < start.y)) ||
				((point.z > start.z && point.z < end.z) || (point.z > end.z && point.z < start.z)) )
			{
				Vector3D lDiff = end - start;

				float t = ((point.x - start.x) * (end.x - start.x) + 
					(point.y - start.y) * (end.y - start.y) + 
					(point.z - start.z) * (end.z - start.z)) / lDiff.GetMagnitudeSquared();

				Vector3D newPoint = start + (lDiff * t);

				//check distance of point from newPoint
				Vector3D diff = point - newPoint;
				return diff.GetMagnitudeSquared();
			}
			//if we didn't meet the test then we need to track the distance double check anyway
			return -1;
		}
	}
}
