/*
 * View panel for the SLED editor. It extends TeslaViewPanel with the game world, a HUD control, an
 * optional road control manager, and object picking that prefers an object whose label was just
 * pressed over a camera pick. Labels forward their presses into the panel's own mouse-down path
 * with coordinates moved into panel space, so tool modes treat them as ordinary clicks. Init must
 * run before World, HUDController or picking are used.
 */
using System;
using Microsoft.Win32;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED;
using Belief.Math3D;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Controls
{
    public class TeslaViewPanelSLED : TeslaViewPanel
    {
        private GameWorld m_kWorld = null;
        
        private GameObject m_kPressedObject = null;

        private HUDControl m_kHUDControl;

        private RoadControlManager m_kRoadControlManager;

        public GameWorld World                  { get { return m_kWorld; } }
        public SLEDCamera SLEDCamera            { get { return (SLEDCamera)theCamera; } }

        public HUDControl HUDController        { get { return m_kHUDControl; } }
        public RoadControlManager RoadControlManager  { get { return m_kRoadControlManager; } set { m_kRoadControlManager = value; } }

        private System.ComponentModel.Container components = null;

        public TeslaViewPanelSLED()
        {
            InitializeComponent();

            SetStyle(ControlStyles.DoubleBuffer, true);

            // For the default modes
            base.PushMode(new CameraMode(this));
            // PlacementMode gets no panel in its constructor; it reaches this panel through its
            // Parent.
            base.PushMode(new PlacementMode());
        }

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

        private void InitializeComponent()
        {
            this.AllowDrop = true;
            this.Size = new System.Drawing.Size(232, 216);
        }

        public virtual void Init(GameWorld kWorld)
        {
            base.Init(kWorld);

            m_kWorld    = kWorld;
            m_kHUDControl = new HUDControl(this);

            // Outside advanced mode no road manager is made here, and the property stays null
            // unless a caller sets it.
            if(Settings.AdvancedMode)
            {
                m_kRoadControlManager = new RoadControlManager(this);
            }
        }
        public void LabelMouseDownHandler(object source, MouseEventArgs e)
        {
            //Set the m_kPressedObject and get the control-relative coordinates and pass them as well
            m_kPressedObject = ((ObjectLabel)source).Object;
            // Label coordinates are relative to the label; adding its Left and Top converts them,
            // so a press at (5,3) on a label at (200,150) becomes (205,153).
            MouseEventArgs kPseudoMouseArgs = new MouseEventArgs(e.Button, e.Clicks, e.X + ((ObjectLabel)source).Left, e.Y + ((ObjectLabel)source).Top, e.Delta);
            this.OnMouseDown(kPseudoMouseArgs);
            // Capture sends the following moves and the release to the panel instead of the label.
            Capture = true;

            // The pressed object is only visible to GetPickObject calls made during OnMouseDown
            // above.
            m_kPressedObject = null;
        }

        public void AddControlLabel(ObjectLabel kLabel)
        {
            this.Controls.Add(kLabel);
            kLabel.MouseDown += new MouseEventHandler(LabelMouseDownHandler);
        }

        public GameObject GetPickObject()
        {
            // Sky objects are never returned: a pressed Sky label falls back to a camera pick, and
            // a camera pick that hits Sky gives null.
            if(m_kPressedObject == null || m_kPressedObject.Type.Category.Name == "Sky")
            {
                Point p = PointToClient(Form.MousePosition);
                GameObject kObject = SLEDCamera.Pick(p.X, p.Y);
                if(kObject != null && kObject.Type.Category.Name == "Sky")
                    kObject = null;
                return kObject;
            }
            return m_kPressedObject;
        }

        protected override void OnResize(EventArgs e)
        {
            if(HUDController != null)
            {
                // The HUD is refreshed before the base resize runs.
                HUDController.Refresh();
            }

            base.OnResize(e);
        }
    }

}
