using System;
using System.Drawing;
using System.Windows.Forms;

using Belief;
using Belief.Math3D;

using GartaRa.Common.Utils;
using GartaRa.Common;

namespace GartaRa.Common.Controls.ViewPanel
{
	// This class shouldn't do any rendering itself, just provide
	// tools and info to anyone else who renders.
	// Multiple images of it at once should be okay
	public class TeslaCamera : GenericPropertyHolder
	{
        /// <summary>
        /// Creates a camera in the given TeslaWorld, talking to that world's client. The remote
        /// camera is created once the Owner is set.
        /// </summary>
        /// <param name="world">The TeslaWorld the camera looks at</param>
        public TeslaCamera(TeslaWorld world)
        {
            m_TheClient = world.theClient;
            m_TeslaWorld = world;
        }

        /// <summary>
        /// Copy constructor. The client and TeslaWorld of the copied camera are shared,
        /// the projection settings, background color, position and orientation are copied.
        /// </summary>
        /// <param name="copy">The TeslaCamera to copy</param>
        public TeslaCamera(TeslaCamera copy)
        {
            // The client and world are shared references, so both cameras talk to the same remote
            // side.
            m_TheClient = copy.TheClient;
            m_TeslaWorld = copy.TeslaWorld;

            this.ParallelProjection = copy.ParallelProjection;
            this.NearClipDistance = copy.NearClipDistance;
            this.FarClipDistance = copy.FarClipDistance;
            // The colour is built anew from its components, so changes to the copy's colour do not
            // reach this camera.
            this.BackgroundColor = new Color4(copy.BackgroundColor.r, copy.BackgroundColor.g, copy.BackgroundColor.b, copy.BackgroundColor.a);
            // Each vector is newly constructed. Up, Right and Direction are written after Position
            // into the shared rotation.
            this.Position = new Vector3D(copy.Position);
            this.Direction = new Vector3D(copy.Direction);
            this.Up = new Vector3D(copy.Up);
            this.Right = new Vector3D(copy.Right);
        }
        private TeslaClient m_TheClient = null;
        /// <summary>
        /// Provides information to clent and server about the TeslaCamera Object. This should be set before trying to create the server version of the Camera.
        /// </summary>
        public TeslaClient TheClient { get { return m_TheClient; } }
        private TeslaWorld m_TeslaWorld = null;
        /// <summary>
        /// This gives information to the server about which TeslaWorld the Camera is attached to.
        /// </summary>
        public TeslaWorld TeslaWorld { get { return m_TeslaWorld; } }

        /// <summary>
		/// Raised after the camera has been refreshed from the client
		/// </summary>
		public event EventHandler Updated;

        /// <summary>
        /// Does the TeslaCamera use perspective projection or parallel projection
        /// </summary>
        bool m_bParallelProjection = false;
        [EditProperty(RemoteName = "ParallelProjection")]
        public bool ParallelProjection
        {
            get { return m_bParallelProjection; }
            set { m_bParallelProjection = value; }
        }

		float m_fNearClipDistance;
		[EditProperty(RemoteName = "NearClipDistance")]
		public float NearClipDistance { get { return m_fNearClipDistance; } set { m_fNearClipDistance = value; } }

		float m_fFarClipDistance;
		[EditProperty(RemoteName = "FarClipDistance")]
		public float FarClipDistance { get { return m_fFarClipDistance; } set { m_fFarClipDistance = value; } }

        Vector2D m_kViewWindow;
		[EditProperty(RemoteName = "ViewWindow")]
        public Vector2D ViewWindow { get { return m_kViewWindow; } set { m_kViewWindow = value; } }

        /// <summary>
        /// The matrix that converts world coordinates into camera space.
        /// </summary>
        Matrix m_kViewMatrix;
        [EditProperty(RemoteName = "ViewMatrix")]
        public Matrix ViewMatrix
        {
            get
            {
                return m_kViewMatrix;
            }
            set
            {
                 m_kViewMatrix = value;
            }
           
        }

        /// <summary>
        /// The camera should have a background color
        /// </summary>
        Color4 m_kBackgroundColor;
        [EditProperty(RemoteName = "BgColor")]
        public Color4 BackgroundColor { get { return m_kBackgroundColor; } set { m_kBackgroundColor = value; } }

        /// <summary>
		/// The position and rotation of the camera.
		/// </summary>
		private Belief.Math3D.Transform m_kTransform = new Belief.Math3D.Transform();

        /// <summary>
        /// Gets/sets the camera position (using Translation part of transform structure); note that the client needs to be called to update the real camera)
        /// </summary>
        [EditProperty(RemoteName = "Position")]
        public Vector3D Position {
            get { return m_kTransform.Position; } set { m_kTransform.Position = value; }
        }

        /// <summary>
        /// Gets/sets the camera rotation (using rotation part of transform structure); note that the client needs to be called to update the real camera)
        /// </summary>
        [EditProperty(RemoteName = "Rotation")]
        public Matrix Rotation
        {
            get { return m_kTransform.Rotation; }
            set { m_kTransform.Rotation = value; }
        }

        /// <summary>
        /// Gets/sets the camera direction(orientation); notethat the client needs to be called to update the real camera)
        /// </summary>
        public Vector3D Direction {
            get { return m_kTransform.Rotation.ZVector; }
            set { m_kTransform.Rotation.ZVector = value; }
        }

        /// <summary>
        /// Gets/sets the camera's up vector (orientation); note that the client needs to be called to update the real camera)
        /// </summary>
        public Vector3D Up
        {
            get { return m_kTransform.Rotation.YVector; }
            set { m_kTransform.Rotation.YVector = value; }
        }

        /// <summary>
        /// Gets/sets the camera's right vector (orientation); note that the client needs to be called to update the real camera)
        /// </summary>
        public Vector3D Right
        {
            get { return m_kTransform.Rotation.XVector; }
            set { m_kTransform.Rotation.XVector = value; }
        }

        /// <summary>
        /// Determines if the camera is, or is not, locked to one of the major axis planes:
        /// XY - looking down Z
        /// XZ - looking down Y
        /// YZ - looking down X
        /// </summary>
        public bool LockedToPlane
        {
            // Any view type other than FREE counts as locked.
            get { return ViewType != ViewType.FREE; }
        }

        /// <summary>
        /// Determines the view type. If not FREE, the Up, Right and Direction are set
        /// to match the specified plane.
        /// </summary>
        private ViewType m_kViewType;
        public ViewType ViewType
        {
            get { return m_kViewType; }
            set
            {
                m_kViewType = value;
                // FREE and any unlisted value keep the current axes. Plane types replace all three
                // axes, so any earlier rotation is lost.
                switch (m_kViewType)
                {
                default:
                    break;

                case ViewType.XY:
                    Up = Vector3D.YAxis;
                    Right = Vector3D.XAxis;
                    Direction = -Vector3D.ZAxis;
                    break;

                case ViewType.XZ:
                    Up = Vector3D.ZAxis;
                    Right = Vector3D.XAxis;
                    Direction = -Vector3D.YAxis;
                    break;

                // Right is +Z and Direction is -X here, with Up shared with the XY view.
                case ViewType.YZ:
                    Up = Vector3D.YAxis;
                    Right = Vector3D.ZAxis;
                    Direction = -Vector3D.XAxis;
                    break;
                }
            }
        }

		/// <summary>
		/// Set by Update and cleared by RefreshWorldToScreen.
		/// </summary>
		private bool m_bNeedsUpdate = false;

		/// <summary>
		/// Some cameras might not want to participate in things like
		/// "Zoom to make all objects visible" and "Approximate eye distance"
		/// </summary>
		private bool m_kNoGlobalOps;
		public bool NoGlobalOps { 
			get { return m_kNoGlobalOps; } set { m_kNoGlobalOps = value; }	
		}

		/// <summary>
		/// Upper bound for ray lengths, in world units.
		/// </summary>
		public static float MAX_RAY_LENGTH = 100000000.0f;

		///////////////
		//	Methods	//
		////////////////

		/// <summary>
		/// The owner is the control that displays the camera. Setting it creates
		/// the camera's remote object on the client.
		/// </summary>
		private Control m_kOwner;
		public Control Owner { 
			get { return m_kOwner; } 
			set { 
				m_kOwner = value;
				// Each assignment asks the client to create the remote object, so TheClient must
				// not be null.
				TheClient.CreateRemoteObject( this );
			} 
		}

		// Rotates the camera's local axes; does nothing while the camera is locked to a plane.
		public void Rotate( float angle, Vector3D axis )
		{
			// Locked views keep the axes set by ViewType, so rotation is ignored and the call
			// returns without changing anything.
			if ( LockedToPlane )
			{
				return;
			}
			Quaternion q = Quaternion.CreateQuaternion();
			q.FromAngleAxis( angle, axis );
			Matrix m = q.ToRotationMatrix();

			// Each axis is read, rotated and written back through its property, so the change is
			// made to the transform and not to a returned value.
			Vector3D vector = Right;
			vector.Multiply( m );
			Right = vector;

			vector = Up;
			vector.Multiply( m );
			Up = vector;

			vector = Direction;
			vector.Multiply( m );
			Direction = vector;
		}

		public void RotateAroundPoint( float angle, Vector3D axis, Vector3D point )
		{
			// Locked views are left unchanged, and the position does not move either.
			if ( LockedToPlane )
			{
				return;
			}
			// The camera is moved so that the pivot is the origin, rotated there, and moved back
			// at the end. The position and all three axes must use the same matrix, or the view
			// would drift off the pivot.
			Position -= point;
			Quaternion q = Quaternion.CreateQuaternion();
			q.FromAngleAxis( angle, axis );
			Matrix m = q.ToRotationMatrix();
			
			// This works on the field directly, so the rotated position is kept even if Position
			// returns a copy.
			m_kTransform.Position.Multiply( m );
			Vector3D vector = Right;
			vector.Multiply( m );
			Right = vector;
			vector = Up;
			vector.Multiply( m );
			Up = vector;
			vector = Direction;
			vector.Multiply( m );
			Direction = vector;
			Position += point;
		}

		/// <summary>
		/// Asks the client for the ray that starts at X,Y on the device and goes into the scene
		/// </summary>
		public void GetCameraRay( int x, int y, out Vector3D Start, out Vector3D Dir)
		{
            TheClient.GetCameraRay(this, x, y, out Start, out Dir);
		}

		public Point WorldToScreenPoint(Vector3D kPoint)
		{
			Point res;
			
			// If the point lies behind the camera, return fallacy (-1000, -1000)
			if (Vector3D.Dot(kPoint - Position, Direction) < 0)
			{
				res = new Point(-1000, -1000);
			}
			else
			{
				// first convert to camera space
				kPoint.Transform(ViewMatrix);

				if (ParallelProjection == false)
				{
                    // Then convert to normalized device coordinates
					kPoint.x = kPoint.x / kPoint.z;
					kPoint.y = kPoint.y / kPoint.z;
                }
                // Then convert to window
				res = new Point((int)(kPoint.x * Owner.Width), (int)(kPoint.y * Owner.Height));
			}

			return res;
		}

		public Point WorldToScreenPoint(Vector2D kPoint)
		{
			// A 2D point is treated as lying on the ground plane: its y becomes world z and world
			// height is 0.
			Vector3D vPoint = new Vector3D(kPoint.x, 0.0f, kPoint.y);
			return WorldToScreenPoint(vPoint);
		}

        public void Update()
        {
            // The local state is pushed to the client first. The flag then makes the next
            // RefreshWorldToScreen read the renderer's state back, and the owner is repainted.
            TheClient.UpdateRemoteObject(this);
            Rotation.Position = Vector3D.Zero;
            m_bNeedsUpdate = true;
            Render();
        }
		public void RefreshWorldToScreen()
		{
			// The remote query and the Updated event happen at most once per Update, and nothing
			// happens if Update has not been called.
			if ( m_bNeedsUpdate )
            {
                TheClient.QueryRemoteObject(this);
				// Subclasses see the refreshed values before the Updated handlers run. The flag is
				// cleared only after both.
				OnRefreshWorldToScreen();

				if ( Updated != null )
				{
					EventArgs e = new EventArgs();
					Updated(this, e);
				}
				m_bNeedsUpdate = false;
			}
		}
        
		/// <summary>
		/// Hook for subclasses, called after the client has refreshed this camera and before
		/// Updated is raised.
		/// </summary>
		protected virtual void OnRefreshWorldToScreen()
		{

		}

		public void Render()
		{
			Owner.Refresh();
		}
	}
}
