using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Dialogs.Environment;
using GartaRa.Tools.SLED.Tesla;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Editor window that shows the document's world in a 4:3 view panel and holds the world,
	/// camera and animation menus.
	/// </summary>
	public class PlacementView : Form, SLEDView
	{
		MainMenu mainMenu1;
		EditObjectDialog m_kEditObjectDialog;
		SLEDDoc m_kDocument = null;
		MenuItem menuItem1;
		MenuItem menuCameraTopDown;
		MenuItem menuCameraFree;
        MenuItem worldMenu;
        MenuItem worldSetMissionBoundaries;
        MenuItem worldImportTerrainFile;
		TeslaViewPanelSLED TeslaViewPanelSLED1;
        MenuItem MenuAnimationNone;
        MenuItem MenuAnimation1;
        MenuItem MenuAnimation10;
        MenuItem MenuAnimation20;
        MenuItem MenuAnimation30;
        Timer AnimationTimer;
        MenuItem MenuAnimation;
        MenuItem worldEditTerrainProperties;
        MenuItem menuEditTerrainEffects;
        MenuItem menuItemCameraSeparator;
        MenuItem menuItemMovetoCamera;
        MenuItem menuItemCreateToCamera;
        /// <summary>
        /// The the used container.
        /// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The the teslaview panel.
        /// </summary>
        public TeslaViewPanelSLED TeslaViewPanelSLED
        {
            get { return TeslaViewPanelSLED1; }
        }

        /// <summary>
        /// The the property indicating a HUD is visible or not.
        /// </summary>
        public bool HUDVisible 
        {
            // Passes straight through to the panel's HUD controller.
            get { return TeslaViewPanelSLED1.HUDController.Visible; }
            set { TeslaViewPanelSLED1.HUDController.Visible = value; }
        }

        /// <summary>
        /// The the bool that allows you can close the window or not.
        /// </summary>
        private bool m_bAllowClose = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlacementView"/> class.
        /// </summary>
        /// <param name="parent">The form of the parent Form.</param>
        public PlacementView(Form parent)
		{
			InitializeComponent();
			m_kEditObjectDialog = new EditObjectDialog();
			MdiParent = parent;
            // Runs after InitializeComponent because the panel must already exist to be sized.
            AdjustAspectRatio();
		}
		public SLEDDoc Document
		{
			get
			{return m_kDocument;}
			// The document can be set only once and never to null. The panel is bound to its world
			// right after the field is set.
			set
			{ 
				if (value == null)
					throw new ArgumentNullException("value");
                if (m_kDocument != null)
                {
                    throw new System.InvalidOperationException(
                        "Document property can only be assigned once");
                }
                 
				m_kDocument = value;
                TeslaViewPanelSLED1.Init(m_kDocument.World); 
			}
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can be closed.
        /// </summary>
        public bool AllowClose
        {
            get
            {
                return m_bAllowClose;
            }
            set
            {
                m_bAllowClose = value;
            }
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				
				// The animation timer was created with this container, so disposing the container
				// also disposes the timer.
				if (components != null)
				{
					components.Dispose();
				}
			}
				
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PlacementView));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.worldMenu = new System.Windows.Forms.MenuItem();
			this.worldSetMissionBoundaries = new System.Windows.Forms.MenuItem();
			this.worldImportTerrainFile = new System.Windows.Forms.MenuItem();
			this.worldEditTerrainProperties = new System.Windows.Forms.MenuItem();
			this.menuEditTerrainEffects = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuCameraFree = new System.Windows.Forms.MenuItem();
			this.menuCameraTopDown = new System.Windows.Forms.MenuItem();
			this.menuItemCameraSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemMovetoCamera = new System.Windows.Forms.MenuItem();
			this.MenuAnimation = new System.Windows.Forms.MenuItem();
            this.MenuAnimationNone = new System.Windows.Forms.MenuItem();
            this.MenuAnimation1 = new System.Windows.Forms.MenuItem();
            this.MenuAnimation10 = new System.Windows.Forms.MenuItem();
            this.MenuAnimation20 = new System.Windows.Forms.MenuItem();
            this.MenuAnimation30 = new System.Windows.Forms.MenuItem();
            this.TeslaViewPanelSLED1 = new GartaRa.Tools.SLED.Controls.TeslaViewPanelSLED();
            this.AnimationTimer = new System.Windows.Forms.Timer(this.components);
            this.menuItemCreateToCamera = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            if (Settings.AdvancedMode)
            {
                this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.worldMenu,
                this.menuItem1,
                this.MenuAnimation});
            }
            else
            {
                this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.worldMenu,
                this.menuItem1});
            }
            // 
            // worldMenu
            // 
            this.worldMenu.Index = 0;
            if (Settings.AdvancedMode)
            {
                this.worldMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.worldSetMissionBoundaries,
                this.worldImportTerrainFile,
                this.worldEditTerrainProperties,
                this.menuEditTerrainEffects});
                this.worldMenu.MenuItems.Add("PLANT Assembler...", new System.EventHandler(this.worldPLANTAssembler_Click));
            }
            else
            {
                this.worldMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.worldSetMissionBoundaries});
            }
            this.worldMenu.MenuItems.Add("Edit Object Transform...", new System.EventHandler(this.EditObjectTransformMenu_Click));
            this.worldMenu.Text = "World";
            // 
            // worldSetMissionBoundaries
            // 
            this.worldSetMissionBoundaries.Index = 0;
            this.worldSetMissionBoundaries.Text = "Set Mission Boundaries...";
            this.worldSetMissionBoundaries.Click += new System.EventHandler(this.worldSetMissionBoundaries_Click);
            // 
            // worldImportTerrainFile
            // 
            this.worldImportTerrainFile.Index = 1;
            this.worldImportTerrainFile.Text = "Import Terrain File...";
            this.worldImportTerrainFile.Click += new System.EventHandler(this.worldImportTerrainFile_Click);
            // 
            // worldEditTerrainProperties
            // 
            this.worldEditTerrainProperties.Index = 2;
            this.worldEditTerrainProperties.Text = "Edit Terrain Properties...";
            this.worldEditTerrainProperties.Click += new System.EventHandler(this.worldEditTerrainProperties_Click);
            // 
            // menuEditTerrainEffects
            // 
            this.menuEditTerrainEffects.Index = 3;
            this.menuEditTerrainEffects.Text = "Edit Terrain Effects";
            this.menuEditTerrainEffects.Click += new System.EventHandler(this.menuEditTerrainEffects_Click);
            // 
            // menuItem1
            // 
            if (Settings.AdvancedMode)
            {
                this.menuItem1.Index = 1;
            }
            else
            {
                this.menuItem1.Index = 0;
            }
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuCameraFree,
            this.menuCameraTopDown,
            this.menuItemCameraSeparator,
            this.menuItemMovetoCamera,
            this.menuItemCreateToCamera});
            this.menuItem1.Text = "Camera";
            // 
            // menuCameraFree
            // 
            this.menuCameraFree.Index = 0;
            this.menuCameraFree.Text = "Free";
            this.menuCameraFree.Click += new System.EventHandler(this.menuCameraFree_Click);
            // 
            // menuCameraTopDown
            // 
            this.menuCameraTopDown.Checked = true;
            this.menuCameraTopDown.Index = 1;
            this.menuCameraTopDown.Text = "Top Down ";
            this.menuCameraTopDown.Click += new System.EventHandler(this.menuCameraTopDown_Click);
            // 
            // menuItemCameraSeparator
            // 
            this.menuItemCameraSeparator.Index = 2;
            this.menuItemCameraSeparator.Text = "-";
            // 
            // menuItemMovetoCamera
            // 
            this.menuItemMovetoCamera.Index = 3;
            this.menuItemMovetoCamera.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftM;
            this.menuItemMovetoCamera.Text = "&Move to Camera";
            this.menuItemMovetoCamera.Click += new System.EventHandler(this.menuItemMovetoCamera_Click);
            // 
            // MenuAnimation
            // 
            if (Settings.AdvancedMode)
            {
                this.MenuAnimation.Index = 2;
            }
            else
            {
                this.MenuAnimation.Index = 1;
            }
            this.MenuAnimation.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuAnimationNone,
            this.MenuAnimation1,
            this.MenuAnimation10,
            this.MenuAnimation20,
            this.MenuAnimation30});
            this.MenuAnimation.RadioCheck = true;
            this.MenuAnimation.Text = "Animation";
            // 
            // MenuAnimationNone
            // 
            this.MenuAnimationNone.Checked = true;
            this.MenuAnimationNone.Index = 0;
            this.MenuAnimationNone.RadioCheck = true;
            this.MenuAnimationNone.Text = "None";
            this.MenuAnimationNone.Click += new System.EventHandler(this.MenuAnimationNone_Click);
            // 
            // MenuAnimation1
            // 
            this.MenuAnimation1.Index = 1;
            this.MenuAnimation1.RadioCheck = true;
            this.MenuAnimation1.Text = "1 fps";
            this.MenuAnimation1.Click += new System.EventHandler(this.MenuAnimation1_Click);
            // 
            // MenuAnimation10
            // 
            this.MenuAnimation10.Index = 2;
            this.MenuAnimation10.RadioCheck = true;
            this.MenuAnimation10.Text = "10 fps";
            this.MenuAnimation10.Click += new System.EventHandler(this.MenuAnimation10_Click);
            // 
            // MenuAnimation20
            // 
            this.MenuAnimation20.Index = 3;
            this.MenuAnimation20.RadioCheck = true;
            this.MenuAnimation20.Text = "20 fps";
            this.MenuAnimation20.Click += new System.EventHandler(this.MenuAnimation20_Click);
            // 
            // MenuAnimation30
            // 
            this.MenuAnimation30.Index = 4;
            this.MenuAnimation30.RadioCheck = true;
            this.MenuAnimation30.Text = "30 fps";
            this.MenuAnimation30.Click += new System.EventHandler(this.MenuAnimation30_Click);
            // 
            // TeslaViewPanelSLED1
            // 
            this.TeslaViewPanelSLED1.AllowDrop = true;
            this.TeslaViewPanelSLED1.Name = "TeslaViewPanelSLED1";
            this.TeslaViewPanelSLED1.RenderObject = null;
            this.TeslaViewPanelSLED1.RoadControlManager = null;
            this.TeslaViewPanelSLED1.Size = new System.Drawing.Size(640, 480);
            this.TeslaViewPanelSLED1.TabIndex = 0;
            // 
            // AnimationTimer
            // 
            this.AnimationTimer.Tick += new System.EventHandler(this.AnimationTimer_Tick);
            // 
            // menuItemCreateToCamera
            // 
            this.menuItemCreateToCamera.Index = 4;
            this.menuItemCreateToCamera.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftK;
            this.menuItemCreateToCamera.Text = "&Create to Camera";
            this.menuItemCreateToCamera.Click += new System.EventHandler(this.menuItemCreateToCamera_Click);
            // 
            // PlacementView
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(784, 697);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.TeslaViewPanelSLED1});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "PlacementView";
            this.Text = "Placement Editor";
            this.ResumeLayout(false);

		}
		#endregion
        ///<summary>
        /// Clicking on the edit transform menu. 
        ///</summary>
        ///<param name="sender">The sender of that event.</param>
        ///<param name="e">The EventArgs of that event.</param>
        private void EditObjectTransformMenu_Click(object sender, EventArgs e)
		{
			if (m_kEditObjectDialog.Visible == false)
			{
              
				// Opens only for exactly one selected object. The click is ignored while the
				// dialog is already showing.
				if (Document.World.SelectedObjects.Count == 1)
				{
					m_kEditObjectDialog.CurrentObject = (GameObject) Document.World.SelectedObjects[0];
					m_kEditObjectDialog.Visible = true;
                    m_kEditObjectDialog.Activate();
				}
			}
		}

        /// <summary>
        /// Clicking the "Free" menu to set camera free.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of that event.</param>
        private void menuCameraFree_Click(object sender, EventArgs e)
        {
            // The Free and Top Down checks are kept mutually exclusive. The camera is updated
            // after its view type changes so the new view applies.
            TeslaViewPanelSLED1.theCamera.ViewType = GartaRa.Common.Controls.ViewPanel.ViewType.Free;
            menuCameraFree.Checked = true;
            menuCameraTopDown.Checked = false;
            CopyChecks(sender, menuItem1);
            TeslaViewPanelSLED1.theCamera.Update();
           
        }

        /// <summary>
        /// Clicking the "TopDown" menu to set the camera top down.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of that event.</param>
        private void menuCameraTopDown_Click(object sender, EventArgs e)
        {
            TeslaViewPanelSLED1.theCamera.ViewType = GartaRa.Common.Controls.ViewPanel.ViewType.TopDown;
            menuCameraFree.Checked = false;
            menuCameraTopDown.Checked = true;
            CopyChecks(sender, menuItem1);
            TeslaViewPanelSLED1.theCamera.Update();

        }

        /// <summary>
        /// EventHandler of the Onresize Method.
        /// </summary>
        /// <param name="e">The EventArgs of onsize method.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            AdjustAspectRatio();
        }

        /// <summary>
        /// Adjust the resized window to defult setting.
        /// </summary>
        protected void  AdjustAspectRatio()
        {
	        // Fits the panel to the largest 4:3 rectangle inside the client area, anchored at the
	        // top left. For the initial 784x697 client area the ratio is 1.125, which is below
	        // 1.333, so the height becomes 784 / 1.333 = 588 and the panel is 784x588. A zero
	        // height gives an infinite or NaN ratio, which falls to the else branch and yields a
	        // 0x0 panel.
	        float aspectRatio = 4.0f / 3.0f ;
	        float fWidth = ClientSize.Width;
	        float fHeight = ClientSize.Height;
	        float CAspectRatio = fWidth / fHeight;
	        if (CAspectRatio < aspectRatio)
                fHeight = fWidth / aspectRatio ;
            else
                fWidth = fHeight * aspectRatio;
            
            // The casts truncate, so the panel can be up to one pixel short of the exact 4:3 size.
            TeslaViewPanelSLED1.Size = new Size((int)fWidth, (int)fHeight);
        }

        /// <summary>
        /// This event handler called when you are close the window.
        /// </summary>
        /// <param name="e">The cancelEventArgs event of that.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }


        /// <summary>
        /// Clicking that set terrain boundaries menu will open the Mission set dialog box.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of that event.</param>
        private void worldSetMissionBoundaries_Click(object sender, EventArgs e)
        {
            MissionBoundaries missbound = new MissionBoundaries(this);
            missbound.Show();
        }

        /// <summary>
        /// Clicking that import terrain menu to load the terrain.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of that event.</param>
        private void worldImportTerrainFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog opread = new OpenFileDialog();
            
            // Imports only when the user confirms a file.
            if (opread.ShowDialog(this) == DialogResult.OK)
            {
                TeslaClientSLED.SLEDInstance.ImportMaxFile(Document.World, opread.FileName);
            }
        }

        /// <summary>
        /// This event handler called when you clicked edit terrain property.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of edit terrain property event.</param>
        private void worldEditTerrainProperties_Click(object sender, EventArgs e)
        {
            // Does nothing when no document or terrain is present.
            if (Document != null && Document.World.Terrain != null)
            {
                MainForm.SetEditObject(Document.World.Terrain);
            }
        }

        /// <summary>
        /// set the animation check.
        /// </summary>
        private void ClearAnimationChecks()
        {
            // Unchecks every item in the Animation submenu, so the caller's single check is the
            // only one left.
            foreach (MenuItem curItem in MenuAnimation.MenuItems)
            {
                curItem.Checked = false;
            }
        }

        /// <summary>
        /// Mono shows the view's menus in the main window as merged copies, and a click there
        /// reaches the handler from the copy: the copy's menu takes the marks of the view's own.
        /// </summary>
        private static void CopyChecks(object sender, MenuItem kOwnMenu)
        {
            Menu kShown = ((MenuItem)sender).Parent;
            for (int i = 0; i < kOwnMenu.MenuItems.Count; i++)
            {
                kShown.MenuItems[i].Checked = kOwnMenu.MenuItems[i].Checked;
            }
        }

        /// <summary>
        /// This event handler called when we clicked Animation None menu.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of Animation none event.</param>
        private void MenuAnimationNone_Click(object sender, EventArgs e)
        {
            ClearAnimationChecks();
            MenuAnimationNone.Checked = true;
            CopyChecks(sender, MenuAnimation);
            // Disabling the timer stops calls to AdvanceTime, which freezes the animation.
            AnimationTimer.Enabled = false;

        }

        /// <summary>
        /// This event handler called when we clicked Animation 1 fps menu.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of Animation 1 fps event.</param>
        private void MenuAnimation1_Click(object sender, EventArgs e)
        {
            ClearAnimationChecks();
            MenuAnimation1.Checked = true;
            CopyChecks(sender, MenuAnimation);
            AnimationTimer.Enabled = true;
            // 1000 ms per tick is 1 fps. 100, 50 and 33 ms give 10, 20 and about 30 fps.
            AnimationTimer.Interval = 1000;
        }

        /// <summary>
        /// This event handler called when we clicked Animation 10 fps menu.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of Animation 10 fps event.</param>
        private void MenuAnimation10_Click(object sender, EventArgs e)
        {
            ClearAnimationChecks();
            MenuAnimation10.Checked = true;
            CopyChecks(sender, MenuAnimation);
            AnimationTimer.Enabled = true;
            AnimationTimer.Interval = 100;
        }

        /// <summary>
        /// This event handler called when we clicked Animation 20 fps menu.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of Animation 20 fps event.</param>
        private void MenuAnimation20_Click(object sender, EventArgs e)
        {
            ClearAnimationChecks();
            MenuAnimation20.Checked = true;
            CopyChecks(sender, MenuAnimation);
            AnimationTimer.Enabled = true;
            AnimationTimer.Interval = 50;
        }

        /// <summary>
        /// This event handler called when we clicked Animation 30 fps menu.
        /// </summary>
        /// <param name="sender">The sender of that event.</param>
        /// <param name="e">The EventArgs of Animation 30 fps event.</param>
        private void MenuAnimation30_Click(object sender, EventArgs e)
        {
            ClearAnimationChecks();
            MenuAnimation30.Checked = true;
            CopyChecks(sender, MenuAnimation);
            AnimationTimer.Enabled = true;
            AnimationTimer.Interval = 33;
        }

        /// <summary>
        /// This Event handler called when time is changed.
        /// </summary>
        /// <param name="sender">The sender of that event.</param> 
        /// <param name="e">The EventArgs of tick method.</param>
        private void AnimationTimer_Tick(object sender, EventArgs e)
        {
            // Advances by the nominal interval, not by measured elapsed time. At 33 ms each tick
            // adds 0.033 s, so late ticks slow the animation relative to the wall clock.
            GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance.AdvanceTime(AnimationTimer.Interval / 1000.0f);
            this.Refresh();
        }
        
        private void worldPLANTAssembler_Click(object sender, System.EventArgs e)
        {
            new PLANTAssemblerDialog(new PLANTPlant()).ShowDialog(this);
        }

        private void menuEditTerrainEffects_Click(object sender, System.EventArgs e)
        {
            // Does nothing when no terrain is present.
            if (m_kDocument.World.Terrain == null)
                return;
            TerrainEffectsDialog dialog = new TerrainEffectsDialog(m_kDocument.World.Terrain.GroundExpLargeEffect
                );
            // The terrain effect is written back only when the dialog returns OK.
            if (dialog.ShowDialog(this) == DialogResult.OK)
                m_kDocument.World.Terrain.GroundExpLargeEffect = dialog.SelectedGroundExpLargeEffect;

        }

        private void menuItemMovetoCamera_Click(object sender, System.EventArgs e)
        {
            if (MainForm.theForm.MissionObjectList.SelectedItems.Count > 0)
            {
                ListViewItem selectedObject = MainForm.theForm.MissionObjectList.SelectedItems[0] as ListViewItem;
                if (selectedObject != null)
                {
                    // Looks the object up by the list item's text, so that text must match a world
                    // object name.
                    GameObject curObject = MainForm.ActiveSLEDDoc.World.GetObject(
                            selectedObject.Text);
                    if (curObject != null)
                    {
                        // To move selected object to camera position.
                        curObject.Rotation = new Matrix(TeslaViewPanelSLED1.theCamera.Rotation);
                        // The delta is measured from the object named by the first list item. The
                        // whole selection is moved by it, so that object lands on the camera and
                        // other selected objects keep their offsets to it. Only this object takes
                        // the camera rotation.
                        Vector3D vDelta = TeslaViewPanelSLED1.theCamera.Position - curObject.Position ;
                        Document.World.MoveSelectedObjects(vDelta);
                        
                        TeslaViewPanelSLED1.Focus();
                        MainForm.RefreshPropertyEditor();
                    }
                }
            }
        }

        /// <summary>
        /// This method called when we are create the to the same camera location the selected object and Document world.
        /// </summary>
        /// <param name="sender">The sender of the object which you was implemented this function.</param>
        /// <param name="e">The eventArgs of the create to camera event.</param>
        private void menuItemCreateToCamera_Click(object sender, System.EventArgs e)
        {
            // Needs both a node selected in the type tree and a current object type. Otherwise the
            // click does nothing.
            if (MainForm.theForm.MissionObjectTypeTree.SelectedNode != null && ObjectType.CurrentlySelectedType != null)
            {
                ObjectType selectedType = ObjectType.CurrentlySelectedType;
                Vector3D newPos = TeslaViewPanelSLED1.theCamera.Position;
                GameObject newObj = Document.World.CreateObject(selectedType.Name, selectedType, newPos);
                // To set rotation of new create object the camera rotation
                newObj.Rotation = new Matrix(TeslaViewPanelSLED1.theCamera.Rotation);
                // Clears the selection before selecting the new object, so it ends up as the only
                // selected object.
                Document.World.SelectedObjects.Clear();
                Document.World.SelectObject(newObj, true);
				
                // Runs after the rotation is assigned, so the object is updated with its
                // camera-aligned orientation.
                newObj.Update();
                TeslaViewPanelSLED1.theCamera.Update();
                TeslaViewPanelSLED1.Focus();
                MainForm.RefreshPropertyEditor();

            }
        }

    }
}
