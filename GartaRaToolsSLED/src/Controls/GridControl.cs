/*
 * Keeps a square grid of lines in the world at an adjustable height and spacing. The grid is one
 * line group. It is rebuilt from scratch when the spacing changes or when it becomes visible, and
 * deleted when hidden. While attached, it follows the height of the first selected object,
 * tracking selection changes and updates to that object through world events. It also intersects
 * line segments with the grid plane, and one overload falls back to a plane at ground height.
 */
using System;

using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

using Belief.Math3D;

namespace GartaRa.Tools.SLED.Controls
{
	/// summary description for GridControl.
	public class GridControl
	{
		/// <summary>
		/// Holds the lines returned while building: lines along x fill the first half, lines along
		/// z the second.
		/// </summary>
		private GameLine[]		GridLines;
		private GameLineGroup		GridLineGroup;
		private GameObject		AttachedObject;

		private float             m_fHeight;
		private float             m_fSpacing;
		private bool              m_bVisible;
        private bool              m_bAttached;

        private GameWorld         m_kWorld;

        /// <summary>
        /// Both events are raised with null event args; HeightUpdated fires on every Height
        /// assignment, even an unchanged one.
        /// </summary>
        public event EventHandler   HeightUpdated;
        public event EventHandler   SpacingUpdated;

		public float Height
		{
			get {return m_fHeight;}
			set 
            {
				m_fHeight = value;

				// While hidden only the stored height changes; Visible reapplies it after
				// rebuilding.
				if (GridLineGroup != null)
				{
                    Vector3D Position = GridLineGroup.Position;
                    Position.y = value;
					GridLineGroup.Position = Position;
					GridLineGroup.Update();
				}
                World.RenderAllCameras();
                
                if (HeightUpdated != null)
                    HeightUpdated(this, null);
            }
		}

		public float GridSpacing
		{
			get {return m_fSpacing;}			
            set 
            {
                m_fSpacing = value;
                // The wait cursor covers the rebuild, and Refresh skips the rebuild while the grid
                // is hidden.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                Refresh();
                if (SpacingUpdated != null)
                    SpacingUpdated(this, null);
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
		}

        public bool Visible
        {
            get {return m_bVisible;}
            set 
            {
                bool bOld = m_bVisible;
                m_bVisible = value;
                // Only a real change rebuilds or deletes the grid; assigning the current value
                // does nothing.
                if (m_bVisible != bOld)
                {
                    if (m_bVisible)
                    {
                        CreateGrid(40 * 1000, m_fSpacing);
                        GridLineGroup.Update();
                        // Reassigning Height moves the freshly built group to the stored height
                        // and re-renders.
                        Height = m_fHeight;
                    }
                    else
                    {
                        World.DeleteLineGroup(GridLineGroup);
                        GridLineGroup = null;
                    }
                    World.RenderAllCameras();
                }
            }
        }

        public void Refresh()
        {
            if (!m_bVisible)
                return;
            World.DeleteLineGroup(GridLineGroup);
            GridLineGroup = null;
            CreateGrid(40 * 1000, m_fSpacing);
            Height = m_fHeight;
        }

		public bool Attached
		{
			get {return m_bAttached;}
			set {m_bAttached = value;}
		}

        public GameWorld World
        {
            get {return m_kWorld;}
        }

		/// <summary>
		/// Subscribes to world selection and update events, then builds the grid. The grid starts
		/// visible and attached, with spacing 100 and stored height 0.
		/// </summary>
		public GridControl(GameWorld kWorld)
		{
            m_kWorld = kWorld;

            World.SelectionChange += new EventHandler(OnSelectionChanged);
            World.UpdatingObject += new ObjectEventHandler(OnObjectUpdate);

			// Attempt to create the mesh
			GridLines = null;
			GridLineGroup = null;

            m_fSpacing = 100f;
			m_bAttached = true;
            m_bVisible = true;

            // Every build uses size 40,000, so the grid spans -20,000 to 20,000 on both x and z.
            CreateGrid(40 * 1000, m_fSpacing);
		}

        protected void CreateGrid(float fSize, float fSpacing)
        {
            // Delete Line Group
			if (GridLineGroup != null) 
            {
				World.DeleteLineGroup(GridLineGroup);
			}

            // Any previous group is deleted first, so this control keeps at most one grid group in
            // the world.
            GridLineGroup = World.CreateLineGroup();

			int idx = 0;

			// calculate how many lines we need
			int cnt = (int)(fSize / fSpacing) + 1;
			// The +1 counts both edge lines: 40,000 / 100 gives 400 gaps and 401 lines per
			// direction, 802 in all.
			GridLines = new GameLine[cnt*2];

			float minSize = -fSize / 2;
            float maxSize = fSize / 2;

			// A float loop counter can drift, so the last line at maxSize may be skipped. The
			// loops are also bounded by their share of the array.
			for (float i = minSize; i <= maxSize && idx < cnt; i += fSpacing) 
            {
				GridLines[idx++] = GridLineGroup.AddLine(new Vector3D(minSize, 0, i), new Vector3D(maxSize, 0, i), new Color4(255, 255, 255, 255), new Color4(255, 255, 255, 255));
			}

			for (float i = minSize; i <= maxSize && idx < cnt * 2; i += fSpacing) 
            {
				GridLines[idx++] = GridLineGroup.AddLine(new Vector3D(i, 0, minSize), new Vector3D(i, 0, maxSize), new Color4(255, 255, 255, 255), new Color4(255, 255, 255, 255));
			}
            
            GridLineGroup.Update();
        }

		public void OnSelectionChanged(object source, EventArgs e)
		{
			// Cleared first, so an empty selection detaches the grid from the previous object.
			AttachedObject = null;

			if (m_kWorld.SelectedObjects.Count > 0) 
			{
				AttachedObject = (GameObject)m_kWorld.SelectedObjects[0];
			}

            if (AttachedObject != null)
            {
                Update();
            }
		}

		public void OnObjectUpdate(object source, ObjectEventArgs e)
		{
			// Only updates that include the attached object move the grid.
			if ((AttachedObject != null) && e.m_kObjects.Contains(AttachedObject)) 
			{
				Update();
			}
		}

		public void Update()
		{
            if(m_bAttached && m_bVisible && (AttachedObject!= null))
            {    
                // Height is assigned only when it differs, which avoids a re-render and a
                // HeightUpdated event on every object update.
                if (AttachedObject.Position.y != Height) 
                {
				    Height = AttachedObject.Position.y;
			    }
            }
		}

        public bool GetIntersection(Vector3D start, Vector3D end, out Vector3D intersection)
        {
            // A horizontal plane defined by the Y axis and Height; when the segment misses it,
            // intersection is left as Vector3D.Zero.
            Plane p = new Plane(Vector3D.YAxis, Height);

            intersection = Vector3D.Zero;
            if ( p.IsIntersection(start, end))
            {
                intersection = p.GetIntersection(start, end);
                return true;
            }

            return false;
        }

        public bool GetIntersection(Vector3D start, Vector3D end, out Vector3D intersection, bool bSnap)
        {
            Plane p = new Plane(Vector3D.YAxis, Height);

            intersection = Vector3D.Zero;
            if ( p.IsIntersection(start, end))
            {
                intersection = p.GetIntersection(start, end);
                return true;
            }
            
            // If the segment misses the grid plane, a second horizontal plane is tried at the
            // ground height under the segment's start point.
            Vector3D vHeight = start;
            m_kWorld.GetGroundHeight(ref vHeight);

            p = new Plane(Vector3D.YAxis, vHeight.y);

            intersection = Vector3D.Zero;
            if ( p.IsIntersection(start, end))
            {
                intersection = p.GetIntersection(start, end);
                return true;
            }

            return false;
        }
	}
}
