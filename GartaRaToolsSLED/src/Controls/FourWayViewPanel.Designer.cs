namespace GartaRa.Tools.SLED.Controls
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Resources;

    public class FourWayViewPanel : System.Windows.Forms.UserControl
    {
        private GartaRa.Common.Controls.ViewPanel.TeslaViewPanel TopLeftVP;
        private GartaRa.Common.Controls.ViewPanel.TeslaViewPanel BottomLeftVP;
        private GartaRa.Common.Controls.ViewPanel.TeslaViewPanel TopRightVP;
        private GartaRa.Common.Controls.ViewPanel.TeslaViewPanel BottomRightVP;
        private System.Windows.Forms.Button V1MaxArrow;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button V2MaxArrow;
        private System.Windows.Forms.Button V3MaxArrow;
        private System.Windows.Forms.Button V4MaxArrow;
        private System.ComponentModel.IContainer components;

        #region Private Data Members
        private GartaRa.Common.Controls.ViewPanel.TeslaWorld m_kWorld = null;
        /// <summary>
        /// The viewpanel which is currently taking up the whole editor
        /// </summary>
        private GartaRa.Common.Controls.ViewPanel.TeslaViewPanel FullPanel = null;
        #endregion

        #region public Properties
        public GartaRa.Common.Controls.ViewPanel.TeslaWorld World
        {
            get
            {
                return m_kWorld;
            }
        }
		private Color m_kBackgroundColor;
        #endregion


        /// <summary>
        /// Default Constructor
        /// </summary>
        public FourWayViewPanel()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Initializes this viewpanel 
        /// </summary>
        /// <param name="kWorld"></param>
        public void Init(
            GartaRa.Common.Controls.ViewPanel.TeslaWorld kWorld )
        {
            m_kWorld = kWorld;

            TopLeftVP.Init( kWorld );
            TopLeftVP.theCamera.ViewType = GartaRa.Common.Controls.ViewPanel.ViewType.FRONT;
            TopLeftVP.theCamera.Position = new Belief.Math3D.Vector3D(0.0f, 0.0f, -5000.0f);
            TopLeftVP.theCamera.ParallelProjection = true;
            TopLeftVP.theCamera.Update();

            TopRightVP.Init( kWorld );
            TopRightVP.theCamera.ViewType = GartaRa.Common.Controls.ViewPanel.ViewType.RIGHT;
            TopRightVP.theCamera.Position = new Belief.Math3D.Vector3D(0.0f, 5000.0f, 0.0f);
            TopRightVP.theCamera.ParallelProjection = true;
            TopRightVP.theCamera.Update();

            BottomLeftVP.Init( kWorld );
            BottomLeftVP.theCamera.ViewType = GartaRa.Common.Controls.ViewPanel.ViewType.TOP;
            BottomLeftVP.theCamera.Position = new Belief.Math3D.Vector3D(5000.0f, 0.0f, 0.0f);
            BottomLeftVP.theCamera.ParallelProjection = true;
            BottomLeftVP.theCamera.Update();

            BottomRightVP.Init( kWorld );
            BottomRightVP.theCamera.NearClipDistance = 0.1f;
            BottomRightVP.theCamera.FarClipDistance = 500.0f;
            BottomRightVP.theCamera.ViewType = GartaRa.Common.Controls.ViewPanel.ViewType.PERSPECTIVE;
            BottomRightVP.theCamera.Position = new Belief.Math3D.Vector3D(0.0f, 5.0f, 0.0f);
            BottomRightVP.theCamera.Update();
        }
        /// <summary>
        /// Pushes a new tool mode onto the specified viewpanel
        /// </summary>
        /// <param name="iViewWindow"></param>
        /// <param name="kMode"></param>
        public void PushMode(int iViewWindow, GartaRa.Common.Controls.ViewPanel.ToolMode kMode)
        {
            switch (iViewWindow)
            {
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.TOP_LEFT:
                    kMode.Parent = TopLeftVP;
                    TopLeftVP.PushMode(kMode);
                    break;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.TOP_RIGHT:
                    kMode.Parent = TopRightVP;
                    TopRightVP.PushMode(kMode);
                    break;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.BOTTOM_LEFT:
                    kMode.Parent = BottomLeftVP;
                    BottomLeftVP.PushMode(kMode);
                    break;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.BOTTOM_RIGHT:
                    kMode.Parent = BottomRightVP;
                    BottomRightVP.PushMode(kMode);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Pushes a new tool mode onto all of the viewpanels
        /// </summary>
        /// <param name="kMode"></param>
        public void PushMode(GartaRa.Common.Controls.ViewPanel.ToolMode kMode)
        {
            TopLeftVP.PushMode(kMode);
            TopRightVP.PushMode(kMode);
            BottomLeftVP.PushMode(kMode);
            BottomRightVP.PushMode(kMode);
        }
        /// <summary>
        /// Pops the most recent tool mode on the specified viewpanel
        /// </summary>
        /// <param name="iViewWindow"></param>
        /// <returns></returns>
        public GartaRa.Common.Controls.ViewPanel.ToolMode PopMode(int iViewWindow)
        {
            GartaRa.Common.Controls.ViewPanel.ToolMode kMode = null;
            switch (iViewWindow)
            {
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.TOP_LEFT:
                    kMode = TopLeftVP.PopMode();
                    break;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.TOP_RIGHT:
                    kMode = TopRightVP.PopMode();
                    break;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.BOTTOM_LEFT:
                    kMode = BottomLeftVP.PopMode();
                    break;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.BOTTOM_RIGHT:
                    kMode = BottomRightVP.PopMode();
                    break;
            }
            return kMode;
        }
        /// <summary>
        /// Pops the most recent tool mode on all of the viewpanels
        /// </summary>
        public void PopMode()
        {
            TopLeftVP.PopMode();
            TopRightVP.PopMode();
            BottomLeftVP.PopMode();
            BottomRightVP.PopMode();
        }
        /// <summary>
        /// Sets the RenderObject to the specifed one
        /// </summary>
        /// <param name="kRenderObject"></param>
        public void SetRenderObject(GartaRa.Common.Controls.IPropertyHolder kRenderObject)
        {
            TopLeftVP.RenderObject = kRenderObject;
            TopRightVP.RenderObject = kRenderObject;
            BottomLeftVP.RenderObject = kRenderObject;
            BottomRightVP.RenderObject = kRenderObject;
        }

        public GartaRa.Common.Controls.ViewPanel.TeslaViewPanel GetViewPanel(int iViewWindow)
        {
            switch (iViewWindow)
            {
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.TOP_LEFT:
                    return TopLeftVP;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.TOP_RIGHT:
                    return TopRightVP;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.BOTTOM_LEFT:
                    return BottomLeftVP;
                case (int)GartaRa.Common.Controls.ViewPanel.PanelID.BOTTOM_RIGHT:
                    return BottomRightVP;
            }
            return null;
        }


        #region Base Class OverRidden Functions
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(FourWayViewPanel));
            this.TopLeftVP = new GartaRa.Common.Controls.ViewPanel.TeslaViewPanel();
            this.V1MaxArrow = new System.Windows.Forms.Button();
            this.BottomLeftVP = new GartaRa.Common.Controls.ViewPanel.TeslaViewPanel();
            this.TopRightVP = new GartaRa.Common.Controls.ViewPanel.TeslaViewPanel();
            this.BottomRightVP = new GartaRa.Common.Controls.ViewPanel.TeslaViewPanel();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.V2MaxArrow = new System.Windows.Forms.Button();
            this.V3MaxArrow = new System.Windows.Forms.Button();
            this.V4MaxArrow = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TopLeftVP
            // 
            this.TopLeftVP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TopLeftVP.Name = "TopLeftVP";
            this.TopLeftVP.RenderObject = null;
            this.TopLeftVP.Size = new System.Drawing.Size(320, 272);
            this.TopLeftVP.TabIndex = 4;
            // 
            // V1MaxArrow
            // 
            this.V1MaxArrow.Image = ((System.Drawing.Image)(resources.GetObject("V1MaxArrow.Image")));
            this.V1MaxArrow.ImageIndex = 0;
            this.V1MaxArrow.ImageList = this.imageList1;
            this.V1MaxArrow.Location = new System.Drawing.Point(232, 536);
            this.V1MaxArrow.Name = "V1MaxArrow";
            this.V1MaxArrow.Size = new System.Drawing.Size(16, 16);
            this.V1MaxArrow.TabIndex = 0;
            this.V1MaxArrow.Click += new System.EventHandler(this.V1MaxArrow_Click);
            // 
            // BottomLeftVP
            // 
            this.BottomLeftVP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.BottomLeftVP.Location = new System.Drawing.Point(0, 272);
            this.BottomLeftVP.Name = "BottomLeftVP";
            this.BottomLeftVP.RenderObject = null;
            this.BottomLeftVP.Size = new System.Drawing.Size(320, 272);
            this.BottomLeftVP.TabIndex = 6;
            // 
            // TopRightVP
            // 
            this.TopRightVP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.TopRightVP.Location = new System.Drawing.Point(320, 0);
            this.TopRightVP.Name = "TopRightVP";
            this.TopRightVP.RenderObject = null;
            this.TopRightVP.Size = new System.Drawing.Size(320, 272);
            this.TopRightVP.TabIndex = 3;
            // 
            // BottomRightVP
            // 
            this.BottomRightVP.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.BottomRightVP.Location = new System.Drawing.Point(320, 272);
            this.BottomRightVP.Name = "BottomRightVP";
            this.BottomRightVP.RenderObject = null;
            this.BottomRightVP.Size = new System.Drawing.Size(320, 272);
            this.BottomRightVP.TabIndex = 5;
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(9, 5);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            // 
            // V2MaxArrow
            // 
            this.V2MaxArrow.Image = ((System.Drawing.Image)(resources.GetObject("V2MaxArrow.Image")));
            this.V2MaxArrow.ImageIndex = 0;
            this.V2MaxArrow.ImageList = this.imageList1;
            this.V2MaxArrow.Location = new System.Drawing.Point(248, 536);
            this.V2MaxArrow.Name = "V2MaxArrow";
            this.V2MaxArrow.Size = new System.Drawing.Size(16, 16);
            this.V2MaxArrow.TabIndex = 0;
            this.V2MaxArrow.Click += new System.EventHandler(this.V2MaxArrow_Click);
            // 
            // V3MaxArrow
            // 
            this.V3MaxArrow.Image = ((System.Drawing.Image)(resources.GetObject("V3MaxArrow.Image")));
            this.V3MaxArrow.ImageIndex = 0;
            this.V3MaxArrow.ImageList = this.imageList1;
            this.V3MaxArrow.Location = new System.Drawing.Point(264, 536);
            this.V3MaxArrow.Name = "V3MaxArrow";
            this.V3MaxArrow.Size = new System.Drawing.Size(16, 16);
            this.V3MaxArrow.TabIndex = 0;
            this.V3MaxArrow.Click += new System.EventHandler(this.V3MaxArrow_Click);
            // 
            // V4MaxArrow
            // 
            this.V4MaxArrow.Image = ((System.Drawing.Image)(resources.GetObject("V4MaxArrow.Image")));
            this.V4MaxArrow.ImageIndex = 0;
            this.V4MaxArrow.ImageList = this.imageList1;
            this.V4MaxArrow.Location = new System.Drawing.Point(280, 536);
            this.V4MaxArrow.Name = "V4MaxArrow";
            this.V4MaxArrow.Size = new System.Drawing.Size(16, 16);
            this.V4MaxArrow.TabIndex = 0;
            this.V4MaxArrow.Click += new System.EventHandler(this.V4MaxArrow_Click);
            // 
            // FourWayViewPanel
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																				this.V4MaxArrow,
																																				this.V3MaxArrow,
																																				this.V2MaxArrow,
																																				this.V1MaxArrow,
																																				this.TopLeftVP,
																																				this.BottomLeftVP,
																																				this.TopRightVP,
																																				this.BottomRightVP});
            this.Name = "FourWayViewPanel";
            this.Size = new System.Drawing.Size(632, 560);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Sets the background color of the viewpanels
        /// Each ViewPanel has it's own background color
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return m_kBackgroundColor;
            }
            set
            {
                m_kBackgroundColor = value;
                if (m_kWorld != null)
                {
                    TopLeftVP.theCamera.BackgroundColor = value;
                    TopRightVP.theCamera.BackgroundColor = value;
                    BottomLeftVP.theCamera.BackgroundColor = value;
                    BottomRightVP.theCamera.BackgroundColor = value;
                }
            }
        }
        /// <summary>
        /// Overridden resize event to always keep the ViewPanels resizing correctly
        /// </summary>
        /// <param name="e"></param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            int iWidth = this.Width;
            int iHeight = this.Height;
            float fRatio = (float)this.Width / (float)this.Height;
            if (fRatio > 1.333333333f)
            {
                iHeight = this.Height;
                iWidth = (int)(this.Height * 1.333333333f);
            }
            else if (fRatio < 1.333333333f)
            {
                iWidth = this.Width;
                iHeight = (int)(this.Width * 0.75f);
            }
            if ( FullPanel == null )
			{
				iWidth /= 2;
				iHeight /= 2;
			
				TopLeftVP.Width = TopRightVP.Width =
					BottomLeftVP.Width = BottomRightVP.Width = iWidth;
			
				TopLeftVP.Height = TopRightVP.Height =
					BottomLeftVP.Height = BottomRightVP.Height = iHeight;

                TopLeftVP.Top = TopLeftVP.Left = 0;

                TopRightVP.Top = 0;
                TopRightVP.Left = iWidth;
                
                BottomLeftVP.Top = iHeight;
                BottomLeftVP.Left = 0;

                BottomRightVP.Top = iHeight;
                BottomRightVP.Left = iWidth;
            }
            else
            {
                FullPanel.Top = FullPanel.Left = 0;
                FullPanel.Width = iWidth;
                FullPanel.Height = iHeight;
            }
            V1MaxArrow.Left = TopLeftVP.Left + TopLeftVP.Width - V1MaxArrow.Width;
            V1MaxArrow.Top = TopLeftVP.Top;
            V2MaxArrow.Left = TopRightVP.Left + TopRightVP.Width - V2MaxArrow.Width;
            V2MaxArrow.Top = TopRightVP.Top;
            V3MaxArrow.Left = BottomLeftVP.Left + BottomLeftVP.Width - V3MaxArrow.Width;
            V3MaxArrow.Top = BottomLeftVP.Top;
            V4MaxArrow.Left = BottomRightVP.Left + BottomRightVP.Width - V4MaxArrow.Width;
            V4MaxArrow.Top = BottomRightVP.Top;
        }
        #endregion

        /// <summary>
        /// Maximize one viewpanel so that it takes the whole editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void V1MaxArrow_Click(object sender, System.EventArgs e)
        {
            if ( FullPanel == this.TopLeftVP )
            {
                FullPanel = null;
                this.V1MaxArrow.ImageIndex = 0;
                this.TopLeftVP.Visible = true;
                this.TopRightVP.Visible = true;
                this.BottomLeftVP.Visible = true;
                this.BottomRightVP.Visible = true;
                this.V1MaxArrow.Visible = true;
                this.V2MaxArrow.Visible = true;
                this.V3MaxArrow.Visible = true;
                this.V4MaxArrow.Visible = true;
                this.OnResize(new EventArgs());
                this.TopLeftVP.Refresh();
            }
            else
            {
                FullPanel = this.TopLeftVP;
                this.V1MaxArrow.ImageIndex = 1;
                this.FullPanel.BringToFront();
                this.V1MaxArrow.BringToFront();
                this.TopRightVP.Visible = false;
                this.BottomLeftVP.Visible = false;
                this.BottomRightVP.Visible = false;
                this.V2MaxArrow.Visible = false;
                this.V3MaxArrow.Visible = false;
                this.V4MaxArrow.Visible = false;
                this.OnResize(new EventArgs());
                this.FullPanel.Refresh();
            }
        }
        /// <summary>
        /// Maximize one viewpanel so that it takes the whole editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void V2MaxArrow_Click(object sender, System.EventArgs e)
        {
            if ( FullPanel == this.TopRightVP )
            {
                FullPanel = null;
                this.V2MaxArrow.ImageIndex = 0;
                this.TopLeftVP.Visible = true;
                this.TopRightVP.Visible = true;
                this.BottomLeftVP.Visible = true;
                this.BottomRightVP.Visible = true;
                this.V1MaxArrow.Visible = true;
                this.V2MaxArrow.Visible = true;
                this.V3MaxArrow.Visible = true;
                this.V4MaxArrow.Visible = true;
                this.OnResize(new EventArgs());
                this.TopRightVP.Refresh();
            }
            else
            {
                FullPanel = this.TopRightVP;
                this.V2MaxArrow.ImageIndex = 1;
                this.FullPanel.BringToFront();
                this.V2MaxArrow.BringToFront();
                this.TopLeftVP.Visible = false;
                this.BottomLeftVP.Visible = false;
                this.BottomRightVP.Visible = false;
                this.V1MaxArrow.Visible = false;
                this.V3MaxArrow.Visible = false;
                this.V4MaxArrow.Visible = false;
                this.OnResize(new EventArgs());
                this.FullPanel.Refresh();
            }
        }
        /// <summary>
        /// Maximize one viewpanel so that it takes the whole editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void V3MaxArrow_Click(object sender, System.EventArgs e)
        {
            if ( FullPanel == this.BottomLeftVP )
            {
                FullPanel = null;
                this.V3MaxArrow.ImageIndex = 0;
                this.TopLeftVP.Visible = true;
                this.TopRightVP.Visible = true;
                this.BottomLeftVP.Visible = true;
                this.BottomRightVP.Visible = true;
                this.V1MaxArrow.Visible = true;
                this.V2MaxArrow.Visible = true;
                this.V3MaxArrow.Visible = true;
                this.V4MaxArrow.Visible = true;
                this.OnResize(new EventArgs());
                this.BottomLeftVP.Refresh();
            }
            else
            {
                FullPanel = BottomLeftVP;
                this.V3MaxArrow.ImageIndex = 1;
                this.FullPanel.BringToFront();
                this.V3MaxArrow.BringToFront();
                this.TopLeftVP.Visible = false;
                this.TopRightVP.Visible = false;
                this.BottomRightVP.Visible = false;
                this.V1MaxArrow.Visible = false;
                this.V2MaxArrow.Visible = false;
                this.V4MaxArrow.Visible = false;
                this.OnResize(new EventArgs());
                this.FullPanel.Refresh();
            }
        }
        /// <summary>
        /// Maximize one viewpanel so that it takes the whole editor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void V4MaxArrow_Click(object sender, System.EventArgs e)
        {
            if ( FullPanel == this.BottomRightVP )
            {
                FullPanel = null;
                this.V4MaxArrow.ImageIndex = 0;
                this.TopLeftVP.Visible = true;
                this.TopRightVP.Visible = true;
                this.BottomLeftVP.Visible = true;
                this.BottomRightVP.Visible = true;
                this.V1MaxArrow.Visible = true;
                this.V2MaxArrow.Visible = true;
                this.V3MaxArrow.Visible = true;
                this.V4MaxArrow.Visible = true;
                this.OnResize(new EventArgs());
                this.BottomRightVP.Refresh();
            }
            else
            {
                FullPanel = BottomRightVP;
                this.V4MaxArrow.ImageIndex = 1;
                this.FullPanel.BringToFront();
                this.V4MaxArrow.BringToFront();
                this.TopLeftVP.Visible = false;
                this.TopRightVP.Visible = false;
                this.BottomLeftVP.Visible = false;
                this.V1MaxArrow.Visible = false;
                this.V2MaxArrow.Visible = false;
                this.V3MaxArrow.Visible = false;
                this.OnResize(new EventArgs());
                this.FullPanel.Refresh();
            }
        }
    }
}
