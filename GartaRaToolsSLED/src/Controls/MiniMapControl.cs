/*
 * Shows a top-down view of the current document's world, and a click there moves the other cameras
 * to that spot. On each document change it creates its own camera 27,000 units above the origin
 * looking straight down. It also subscribes to world object events, which repaint the panel.
 * Painting renders the world through that camera and marks each object with a small red square. A
 * mouse press casts a ray from the click to the plane y = 0 and moves every other camera's x and z
 * there, keeping their heights.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Belief.Math3D;

using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// Summary description for MiniMap.
	/// </summary>
	public class MiniMapControl : System.Windows.Forms.Panel
	{
		private SLEDCamera m_kCamera;
        private GameWorld m_kWorld;

        public SLEDCamera theCamera
        {
            get {return m_kCamera;}
        }

        public GameWorld World
        {
            get {return m_kWorld;}
        }

		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public MiniMapControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            // Needs the main form and its palette manager to exist at construction; the world and
            // camera stay null until the first document change.
            MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChange);

            // Makes the panel able to take focus.
            base.SetStyle(ControlStyles.Selectable, true);
            base.UpdateStyles();
		}

		/// Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		private void InitializeComponent()
		{
            this.Size = new System.Drawing.Size(320, 320);
		}
		#endregion

		public void OnDocumentChange(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			if (m_kWorld != null) 
			{
				m_kWorld = null;
			}

			// A null document leaves the world null, so OnPaint draws nothing.
			if (e.document != null) 
			{
				m_kWorld = e.document.World;
			}

			if (m_kWorld != null) 
			{
				m_kCamera = (SLEDCamera)m_kWorld.CreateCamera();
				theCamera.Owner = this;

				theCamera.Position = new Vector3D(0, 27000, 0);
				// With Up along Z and Right along X, world x runs across the screen and z along
				// its vertical.
				theCamera.Up = Vector3D.ZAxis;
				theCamera.Right = Vector3D.XAxis;
				theCamera.Direction = Vector3D.NegYAxis;
                theCamera.Update();
                theCamera.NoGlobalOps = true;
				
				World.AddingObject += new ObjectEventHandler(OnObjectAdd);
				World.RemovingObject += new ObjectEventHandler(OnObjectRemove);
				World.UpdatingObject += new ObjectEventHandler(OnObjectUpdate);
			}
		}

		protected override void OnPaint(PaintEventArgs e) 
		{
            if (World == null)
            {
                return;
            }

            if (theCamera != null)
            {
                // The world is rendered first and the object markers are drawn over it.
                m_kWorld.TheGameClient.Render(World, theCamera);
            }

			Brush b = new SolidBrush(Color.Red);
			Point p;
			foreach (GameObject kObj in World)
			{
				p = theCamera.GetObjectScreenPoint(kObj, false);
				// Each marker is a 4x4 square centred on the object's screen point; here false is
				// passed, while the update and resize handlers pass true.
				e.Graphics.FillRectangle(b, p.X-2, p.Y-2, 4, 4);
			}
		}
        
		/// <summary>
		/// Left empty, so no background erase happens before OnPaint.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) 
        {
		}
		
		protected override void OnMouseDown(MouseEventArgs e) 
        {
			// Uses the current cursor position converted to client coordinates, not the event's
			// coordinates.
			Point p = PointToClient(Control.MousePosition);

			Vector3D vStart, vDir, vEnd;
			theCamera.GetCameraRay(p.X, p.Y, out vStart, out vDir);
			// The ray is extended by MAX_RAY_LENGTH to form a segment for the plane test.
			vEnd = vStart + vDir * SLEDCamera.MAX_RAY_LENGTH;

            // The target plane is fixed at y = 0, not the terrain height.
            Plane kPlane = new Plane(Vector3D.YAxis, 0f);
            Vector3D vIntersection;
            vIntersection = kPlane.GetIntersection(vStart, vEnd);

            Vector3D vPos;
            foreach(SLEDCamera kCam in World.Cameras)
            {
                // The minimap's own camera is skipped, so its overhead view stays put; the other
                // cameras keep their height and orientation.
                if(kCam != theCamera)
                {
				    vPos = kCam.Position;
                    vPos.x = vIntersection.x;
                    vPos.z = vIntersection.z;
				    kCam.Position = vPos;
				    kCam.Update();
                }
            }
		}

		protected void OnObjectAdd(object source, ObjectEventArgs e)
		{
            this.Refresh();
		}

		protected void OnObjectUpdate(object source, ObjectEventArgs e) 
        {
			foreach (GameObject kObj in e.m_kObjects) 
			{
				// Screen points of the changed objects are recomputed before the repaint.
				theCamera.GetObjectScreenPoint(kObj, true);
			}

            this.Refresh();
		}

		protected void OnObjectRemove(object source, ObjectEventArgs e) 
        {
            this.Refresh();
		}

		protected override void OnResize(EventArgs e) 
		{
			base.OnResize(e);

			// After a resize, every object's screen point is recomputed when a world is loaded.
			if (m_kWorld != null)
			{
				foreach (GameObject kObj in World)
				{
					theCamera.GetObjectScreenPoint(kObj, true);
				}
			}
		}
	}
}
