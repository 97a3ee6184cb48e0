/*
 * Runs a plant editor window that keeps two tree views, a property box and a four-view 3D preview
 * in step with one PLANTPlant. Changes to the plant's component list arrive as ComponentAdded and
 * ComponentRemoved events, which add or drop entries under the five category headings in
 * ComponentDisplay. Edits to the growth graph are made on the PLANT objects themselves, and the
 * type of the TreeDisplay node decides which menu entries, drag targets and paste targets apply.
 * Selecting a graph node feeds the property box and the preview, and selecting a node component
 * also pushes one edit mode on views 0, 1 and 2, which m_bEditMode tracks. The dialog's TeslaWorld
 * is created in Initialize and cleaned up on close. Every switch of document runs NewDocument
 * before the new plant is assigned to EditingPlant.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Editor window that assembles a PLANTPlant: the left tree lists the plant's components by
	/// category, the middle tree shows the growth graph, and the lower panel previews it in four
	/// views.
	/// </summary>
	public class PLANTAssemblerDialog : Form
	{
		/// <summary>
		/// Middle tree showing the growth graph. The handlers below cast its nodes to the PLANT
		/// tree node types and branch on which type was hit, so nodes put into it are expected to
		/// be PLANTTreeNode subclasses.
		/// </summary>
		private System.Windows.Forms.TreeView TreeDisplay;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Left tree: the five category headings that NewDocument creates, each holding one
		/// PLANTComponentTreeNode per plant component of that kind.
		/// </summary>
		private System.Windows.Forms.TreeView ComponentDisplay;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Category headings rebuilt by NewDocument. AddComponent, both context menus and the add
		/// and remove handlers pick a category by comparing node references with these fields, so
		/// they must be the nodes actually shown in ComponentDisplay.
		/// </summary>
		private TreeNode m_kBranches			= null;
		private TreeNode m_kLeaves				= null;
		private TreeNode m_kFoliage				= null;
		private TreeNode m_kModels				= null;
		private TreeNode m_kTemplates			= null;
		/// <summary>
		/// Keeps the main graph's root tree node while a template's graph is swapped in, so the
		/// main tree can be put back without rebuilding it.
		/// </summary>
		private TreeNode m_kRootTreeNode		= null;
		/// <summary>
		/// Object most recently requested for the preview. When Always Show Tree Root is checked,
		/// ViewPanel shows the plant root instead, so this can differ from what is on screen.
		/// </summary>
		private PLANTObject m_kRenderObject		= null;
		/// <summary>
		/// True while a PLANTNodeComponentEditMode is pushed on views 0, 1 and 2. Anything that
		/// changes the selection or the document must pop those three modes first.
		/// </summary>
		private bool m_bEditMode				= false;
		/// <summary>
		/// One-shot flag: the next ComponentAdded event opens the new node's label for editing,
		/// then clears the flag.
		/// </summary>
		private bool m_bEditNodeAfterCreationFlag = false;

		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Splitter splitter3;
        private System.Windows.Forms.ImageList imageList1;
		private PropertyEditor PropertyBox;
        /// <summary>
        /// Path of the open file, or empty for an untitled document. Save checks for emptiness to
        /// choose between saving in place and asking for a name, and SaveFile and LoadFile also put
        /// it in the window title.
        /// </summary>
        private string m_sCurrentFileName = "";
		private System.Windows.Forms.Panel TreeViewHolder;
        private System.Windows.Forms.LinkLabel EditRootButton;
        private System.Windows.Forms.Panel EditRootPanel;
        private FourWayViewPanel ViewPanel;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem MenuFileOpen;
        private System.Windows.Forms.MenuItem MenuFileNew;
        private System.Windows.Forms.MenuItem MenuFileSave;
        private System.Windows.Forms.MenuItem MenuFileSaveAs;
        private System.Windows.Forms.MenuItem MenuFileExit;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem MenuViewRegrow;
        private System.Windows.Forms.MenuItem MenuViewShowRoot;
		/// <summary>
		/// Render world that belongs to this dialog. It is set in Initialize, before any plant is
		/// assigned, because ViewPanel.Init and every RenderAllCameras call here go through it.
		/// </summary>
		private TeslaWorld m_kWorld;
		private System.Windows.Forms.MenuItem menuInfo;
		private System.Windows.Forms.MenuItem menuInfoGetVIFSize;

		public TeslaWorld World
		{
            get
            {
                return m_kWorld;
            }
            set
            {
                m_kWorld = value;
            }
		}

		/// <summary>
		/// Setting this property changes the preview target and respects the show-root menu check.
		/// Reading it returns the stored request, which MenuViewShowRoot_Click uses to reapply the
		/// setting.
		/// </summary>
		public PLANTObject RenderObject
		{
            set
            {
                m_kRenderObject = value;

                // With "Always Show Tree Root" checked, the preview keeps showing the plant root.
                // The requested object is still stored, so unchecking can show it again.
                if (MenuViewShowRoot.Checked == true)
				{
                    ViewPanel.SetRenderObject(EditingPlant.Root);
				}
                else
				{
                    ViewPanel.SetRenderObject(m_kRenderObject);
				}
            }
            get
            {
                return m_kRenderObject;
            }
		}

		/// <summary>
		/// Plant being edited. It stays null until the first assignment through EditingPlant, which
		/// NewDocument checks before destroying the old remote side.
		/// </summary>
		private PLANTPlant m_kEditingPlant;
		public PLANTPlant EditingPlant
		{
            set
            {
                m_kEditingPlant = value;
                // This setter only adds to the trees. Callers run NewDocument first so the trees
                // and the category nodes are empty and rebuilt.
                m_kEditingPlant.ComponentAdded += new PLANTEventHandler(HandleComponentAdded);
                m_kEditingPlant.ComponentRemoved += new PLANTEventHandler(HandleComponentRemoved);

                TreeDisplay.Nodes.Add(m_kRootTreeNode = new PLANTNodeTreeNode(m_kEditingPlant.Root));

                // Replays the components the plant already holds through the add handler so they
                // appear under their categories. The creation flag is false here, so no label edit
                // starts.
                foreach (PLANTObject kObject in m_kEditingPlant.Components)
                {
                    HandleComponentAdded(m_kEditingPlant, new PLANTEventArgs(kObject));
                }

                // Hands the plant to PLANTComponentEditor through its static EditorPlant property,
                // so component editors opened afterwards work against this plant.
                PLANTComponentEditor.EditorPlant = value;

                // m_kEditingPlant is already assigned, so the show-root branch of RenderObject can
                // read EditingPlant.Root.
                RenderObject = m_kEditingPlant.Root;
            }
            get
            {
                return m_kEditingPlant;
            }
		}
        private System.Windows.Forms.MenuItem MenuFile;
        private System.Windows.Forms.MenuItem MenuView;
        private System.Windows.Forms.MenuItem MenuEdit;
        private System.Windows.Forms.MenuItem MenuEditCut;
        private System.Windows.Forms.MenuItem MenuEditCopy;
        private System.Windows.Forms.MenuItem MenuEditPaste;
        private System.Windows.Forms.MenuItem menuEditCullValues;
        private System.Windows.Forms.MenuItem menuInfoEditInstances;
        private System.Windows.Forms.MenuItem menuPlantDataSetMasterTexture;

		/// <summary>
		/// Opens an existing plant object in a new window. No file name is recorded, so the first
		/// Save goes through Save As.
		/// </summary>
		public PLANTAssemblerDialog(PLANTPlant kEdit)
		{
			// NewDocument must run before EditingPlant is set. It creates the category nodes, and
			// without them HandleComponentAdded finds no parent and skips every component.
			Initialize();
			NewDocument(false);
			EditingPlant = kEdit;
		}

		/// <summary>
		/// Opens a plant file. The window title and file name are set only if LoadFile succeeds;
		/// otherwise an error box is shown and the title stays "PLANT - Untitled".
		/// </summary>
		public PLANTAssemblerDialog(string sFilename)
		{
			Initialize();
			LoadFile(sFilename);
		}

		/// <summary>
		/// Shared setup for both constructors. The controls are built first, because ViewPanel
		/// exists only after InitializeComponent. Then the world is created, given to the view
		/// panel, and a PLANTCameraMode is pushed on the panel.
		/// </summary>
		private void Initialize()
		{
			InitializeComponent();

			// Each dialog owns its own world; OnClosed releases it.
			m_kWorld = new TeslaWorld(TeslaClient.Instance);

			ViewPanel.Init(m_kWorld);
			ViewPanel.PushMode(new PLANTCameraMode());
		}

		/// <summary>
		/// Puts the dialog into an empty state that is ready for a plant to be assigned. It ends
		/// edit mode, destroys the old plant's remote side, rebuilds the category headings, hides
		/// the template banner, and clears the graph tree and the property box. It assigns no plant
		/// itself, so callers follow it with EditingPlant.
		/// </summary>
		protected void NewDocument(bool bNewFile)
		{
			// Tears down edit mode in the reverse of how TreeDisplay_AfterSelect sets it up: pop
			// the three modes, delete the axis control, clear the widgets.
			if (m_bEditMode == true)
			{
				PLANTNodeComponentEditMode kEditMode;
				// Views 0, 1 and 2 hold the same PLANTNodeComponentEditMode instance, so deleting
				// its axis control once through the mode popped from view 0 covers all three
				// views.
				kEditMode = (PLANTNodeComponentEditMode)ViewPanel.PopMode(0);
				kEditMode.AxisControl.Delete();
				ViewPanel.PopMode(1);
				ViewPanel.PopMode(2);
				World.Widgets.Clear();
				m_bEditMode = false;
			}

			// Null only on the first call from the constructor, before any plant is set.
			if (EditingPlant != null)
			{
				EditingPlant.DestroyRemote();
			}

			// Reset everything to default.
			ComponentDisplay.Nodes.Clear();
			// The two numbers after each label are image list indexes for the normal and the
			// selected icon. Replacing the heading objects here means node references kept from
			// the old document no longer match them.
			ComponentDisplay.Nodes.Add(m_kBranches = new TreeNode("Branches", 1, 1));
			ComponentDisplay.Nodes.Add(m_kLeaves = new TreeNode("Leaves", 2, 2));
			ComponentDisplay.Nodes.Add(m_kFoliage = new TreeNode("Foliage", 3, 3));
			ComponentDisplay.Nodes.Add(m_kModels = new TreeNode("Detail Models", 7, 7));
			ComponentDisplay.Nodes.Add(m_kTemplates = new TreeNode("Templates", 4, 4));
			EditRootPanel.Visible = false;
			TreeDisplay.Nodes.Clear();
			// Clears the property box so it does not keep showing an object from the plant that
			// was just destroyed.
			PropertyBox.SelectedObject = null;

			// Only File > New creates a new remote file. Loading passes false because the loaded
			// file supplies its own.
			if (bNewFile == true)
			{
				PLANTFile kFile = new PLANTFile();
				kFile.CreateRemote();
				kFile.CurrentEditFile = kFile;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
            base.Dispose( disposing );
		}

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            // Runs after the base close handling, so the world is released only once the window
            // has closed.
            m_kWorld.Cleanup();
        }

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(GartaRa.Tools.SLED.Dialogs.PLANTAssemblerDialog));
            this.TreeDisplay = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.TreeViewHolder = new System.Windows.Forms.Panel();
            this.EditRootPanel = new System.Windows.Forms.Panel();
            this.EditRootButton = new System.Windows.Forms.LinkLabel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.ComponentDisplay = new System.Windows.Forms.TreeView();
            this.PropertyBox = new GartaRa.Common.Controls.PropertyEditor();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.ViewPanel = new GartaRa.Tools.SLED.Controls.FourWayViewPanel();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.MenuFile = new System.Windows.Forms.MenuItem();
            this.MenuFileNew = new System.Windows.Forms.MenuItem();
            this.MenuFileOpen = new System.Windows.Forms.MenuItem();
            this.MenuFileSave = new System.Windows.Forms.MenuItem();
            this.MenuFileSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.MenuFileExit = new System.Windows.Forms.MenuItem();
            this.MenuEdit = new System.Windows.Forms.MenuItem();
            this.MenuEditCut = new System.Windows.Forms.MenuItem();
            this.MenuEditCopy = new System.Windows.Forms.MenuItem();
            this.MenuEditPaste = new System.Windows.Forms.MenuItem();
            this.MenuView = new System.Windows.Forms.MenuItem();
            this.MenuViewRegrow = new System.Windows.Forms.MenuItem();
            this.MenuViewShowRoot = new System.Windows.Forms.MenuItem();
            this.menuInfo = new System.Windows.Forms.MenuItem();
            this.menuInfoGetVIFSize = new System.Windows.Forms.MenuItem();
            this.menuEditCullValues = new System.Windows.Forms.MenuItem();
            this.menuInfoEditInstances = new System.Windows.Forms.MenuItem();
            this.menuPlantDataSetMasterTexture = new System.Windows.Forms.MenuItem();
            this.panel1.SuspendLayout();
            this.TreeViewHolder.SuspendLayout();
            this.EditRootPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TreeDisplay
            // 
            this.TreeDisplay.AllowDrop = true;
            this.TreeDisplay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeDisplay.ImageList = this.imageList1;
            this.TreeDisplay.LabelEdit = true;
            this.TreeDisplay.Location = new System.Drawing.Point(0, 16);
            this.TreeDisplay.Name = "TreeDisplay";
            this.TreeDisplay.Size = new System.Drawing.Size(322, 192);
            this.TreeDisplay.TabIndex = 0;
            this.TreeDisplay.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TreeDisplay_KeyDown);
            this.TreeDisplay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TreeDisplay_MouseDown);
            this.TreeDisplay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TreeDisplay_MouseUp);
            this.TreeDisplay.DragOver += new System.Windows.Forms.DragEventHandler(this.TreeDisplay_DragOver);
            this.TreeDisplay.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeDisplay_AfterSelect);
            this.TreeDisplay.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.Tree_AfterLabelEdit);
            this.TreeDisplay.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.TreeDisplay_ItemDrag);
            this.TreeDisplay.DragDrop += new System.Windows.Forms.DragEventHandler(this.TreeDisplay_DragDrop);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Yellow;
            // 
            // panel1
            // 
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.TreeViewHolder,
                                                                                 this.splitter2,
                                                                                 this.splitter1,
                                                                                 this.ComponentDisplay,
                                                                                 this.PropertyBox});
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(768, 208);
            this.panel1.TabIndex = 1;
            // 
            // TreeViewHolder
            // 
            this.TreeViewHolder.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.TreeDisplay,
                                                                                         this.EditRootPanel});
            this.TreeViewHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TreeViewHolder.Location = new System.Drawing.Point(147, 0);
            this.TreeViewHolder.Name = "TreeViewHolder";
            this.TreeViewHolder.Size = new System.Drawing.Size(322, 208);
            this.TreeViewHolder.TabIndex = 4;
            // 
            // EditRootPanel
            // 
            this.EditRootPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                        this.EditRootButton});
            this.EditRootPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.EditRootPanel.Name = "EditRootPanel";
            this.EditRootPanel.Size = new System.Drawing.Size(322, 16);
            this.EditRootPanel.TabIndex = 1;
            // 
            // EditRootButton
            // 
            this.EditRootButton.Name = "EditRootButton";
            this.EditRootButton.Size = new System.Drawing.Size(320, 23);
            this.EditRootButton.TabIndex = 0;
            this.EditRootButton.TabStop = true;
            this.EditRootButton.Text = "Editing A Template.  Click Here To Return To The Main Tree";
            this.EditRootButton.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.EditRootButton_LinkClicked);
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter2.Location = new System.Drawing.Point(469, 0);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(3, 208);
            this.splitter2.TabIndex = 3;
            this.splitter2.TabStop = false;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(144, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 208);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // ComponentDisplay
            // 
            this.ComponentDisplay.Dock = System.Windows.Forms.DockStyle.Left;
            this.ComponentDisplay.HideSelection = false;
            this.ComponentDisplay.ImageList = this.imageList1;
            this.ComponentDisplay.LabelEdit = true;
            this.ComponentDisplay.Name = "ComponentDisplay";
            this.ComponentDisplay.Size = new System.Drawing.Size(144, 208);
            this.ComponentDisplay.TabIndex = 0;
            this.ComponentDisplay.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ComponentDisplay_MouseDown);
            this.ComponentDisplay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ComponentDisplay_MouseUp);
            this.ComponentDisplay.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.Tree_AfterLabelEdit);
            // 
            // PropertyBox
            // 
            this.PropertyBox.Dock = System.Windows.Forms.DockStyle.Right;
            this.PropertyBox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.PropertyBox.IsBindVectorControls = false;
            this.PropertyBox.Location = new System.Drawing.Point(472, 0);
            this.PropertyBox.Name = "PropertyBox";
            this.PropertyBox.SelectedObject = null;
            this.PropertyBox.Size = new System.Drawing.Size(296, 208);
            this.PropertyBox.TabIndex = 0;
            this.PropertyBox.ObjectChanged += new System.EventHandler(this.PropertyBox_ObjectChanged_1);
            // 
            // splitter3
            // 
            this.splitter3.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter3.Location = new System.Drawing.Point(0, 208);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(768, 3);
            this.splitter3.TabIndex = 3;
            this.splitter3.TabStop = false;
            // 
            // ViewPanel
            // 
            this.ViewPanel.BackgroundColor = System.Drawing.Color.Empty;
            this.ViewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ViewPanel.Location = new System.Drawing.Point(0, 211);
            this.ViewPanel.Name = "ViewPanel";
            this.ViewPanel.Size = new System.Drawing.Size(768, 458);
            this.ViewPanel.TabIndex = 4;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                      this.MenuFile,
                                                                                      this.MenuEdit,
                                                                                      this.MenuView,
                                                                                      this.menuInfo});
            // 
            // MenuFile
            // 
            this.MenuFile.Index = 0;
            this.MenuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.MenuFileNew,
                                                                                     this.MenuFileOpen,
                                                                                     this.MenuFileSave,
                                                                                     this.MenuFileSaveAs,
                                                                                     this.menuItem2,
                                                                                     this.MenuFileExit});
            this.MenuFile.Text = "&File";
            // 
            // MenuFileNew
            // 
            this.MenuFileNew.Index = 0;
            this.MenuFileNew.Text = "&New";
            this.MenuFileNew.Click += new System.EventHandler(this.MenuFileNew_Click);
            // 
            // MenuFileOpen
            // 
            this.MenuFileOpen.Index = 1;
            this.MenuFileOpen.Text = "&Open";
            this.MenuFileOpen.Click += new System.EventHandler(this.MenuFileOpen_Click);
            // 
            // MenuFileSave
            // 
            this.MenuFileSave.Index = 2;
            this.MenuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
            this.MenuFileSave.Text = "&Save";
            this.MenuFileSave.Click += new System.EventHandler(this.MenuFileSave_Click);
            // 
            // MenuFileSaveAs
            // 
            this.MenuFileSaveAs.Index = 3;
            this.MenuFileSaveAs.Text = "Save &As...";
            this.MenuFileSaveAs.Click += new System.EventHandler(this.MenuFileSaveAs_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            this.menuItem2.Text = "-";
            // 
            // MenuFileExit
            // 
            this.MenuFileExit.Index = 5;
            this.MenuFileExit.Text = "&Exit";
            this.MenuFileExit.Click += new System.EventHandler(this.MenuFileExit_Click);
            // 
            // MenuEdit
            // 
            this.MenuEdit.Index = 1;
            this.MenuEdit.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.MenuEditCut,
                                                                                     this.MenuEditCopy,
                                                                                     this.MenuEditPaste});
            this.MenuEdit.Text = "&Edit";
            // 
            // MenuEditCut
            // 
            this.MenuEditCut.Index = 0;
            this.MenuEditCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.MenuEditCut.Text = "Cu&t";
            this.MenuEditCut.Click += new System.EventHandler(this.MenuEditCut_Click);
            // 
            // MenuEditCopy
            // 
            this.MenuEditCopy.Index = 1;
            this.MenuEditCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.MenuEditCopy.Text = "&Copy";
            this.MenuEditCopy.Click += new System.EventHandler(this.MenuEditCopy_Click);
            // 
            // MenuEditPaste
            // 
            this.MenuEditPaste.Index = 2;
            this.MenuEditPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.MenuEditPaste.Text = "&Paste";
            this.MenuEditPaste.Click += new System.EventHandler(this.MenuEditPaste_Click);
            // 
            // MenuView
            // 
            this.MenuView.Index = 2;
            this.MenuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.MenuViewRegrow,
                                                                                     this.MenuViewShowRoot});
            this.MenuView.Text = "&View";
            // 
            // MenuViewRegrow
            // 
            this.MenuViewRegrow.Index = 0;
            this.MenuViewRegrow.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.MenuViewRegrow.Text = "&Regrow Tree";
            this.MenuViewRegrow.Click += new System.EventHandler(this.MenuViewRegrow_Click);
            // 
            // MenuViewShowRoot
            // 
            this.MenuViewShowRoot.Index = 1;
            this.MenuViewShowRoot.Text = "&Always Show Tree Root";
            this.MenuViewShowRoot.Click += new System.EventHandler(this.MenuViewShowRoot_Click);
            // 
            // menuInfo
            // 
            this.menuInfo.Index = 3;
            this.menuInfo.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                                                                                     this.menuInfoGetVIFSize,
                                                                                     this.menuEditCullValues,
                                                                                     this.menuInfoEditInstances,
                                                                                     this.menuPlantDataSetMasterTexture});
            this.menuInfo.Text = "&Plant Data";
            // 
            // menuInfoGetVIFSize
            // 
            this.menuInfoGetVIFSize.Index = 0;
            this.menuInfoGetVIFSize.Text = "&Get VIF Size...";
            this.menuInfoGetVIFSize.Click += new System.EventHandler(this.menuInfoGetVIFSize_Click);
            // 
            // menuEditCullValues
            // 
            this.menuEditCullValues.Index = 1;
            this.menuEditCullValues.Text = "&Edit Cull Values...";
            this.menuEditCullValues.Click += new System.EventHandler(this.menuEditCullValues_Click);
            // 
            // menuInfoEditInstances
            // 
            this.menuInfoEditInstances.Index = 2;
            this.menuInfoEditInstances.Text = "Edit &Instances...";
            this.menuInfoEditInstances.Click += new System.EventHandler(this.menuInfoEditInstances_Click);
            // 
            // menuPlantDataSetMasterTexture
            // 
            this.menuPlantDataSetMasterTexture.Index = 3;
            this.menuPlantDataSetMasterTexture.Text = "&Set Master Texture...";
            this.menuPlantDataSetMasterTexture.Click += new System.EventHandler(this.menuPlantDataSetMasterTexture_Click);
            // 
            // PLANTAssemblerDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(768, 669);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.ViewPanel,
                                                                          this.splitter3,
                                                                          this.panel1});
            this.Menu = this.mainMenu1;
            this.Name = "PLANTAssemblerDialog";
            this.Text = "PLANT - Untitled";
            this.panel1.ResumeLayout(false);
            this.TreeViewHolder.ResumeLayout(false);
            this.EditRootPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Tree Functions

		// Add a new component
		private void AddComponent(Object sender, System.EventArgs e)
		{
			// The heading selected when the context menu opened decides the component type. If the
			// selection matches none of the five headings, nothing is added and the creation flag
			// stays clear.
			if (ComponentDisplay.SelectedNode == m_kBranches)
			{
				PLANTBranch kBranch = new PLANTBranch();
				// Branches and leaves get CreateInitialData before they join the plant. Foliage,
				// detail models and templates are added as constructed.
				kBranch.CreateInitialData();
				// Set before AddComponent because the ComponentAdded event is handled
				// synchronously and reads the flag.
				m_bEditNodeAfterCreationFlag = true;
				EditingPlant.AddComponent(kBranch);
			}
			else if (ComponentDisplay.SelectedNode == m_kFoliage)
			{
				PLANTFoliage kFoliage = new PLANTFoliage();
				m_bEditNodeAfterCreationFlag = true;
				EditingPlant.AddComponent(kFoliage);
			}
			else if (ComponentDisplay.SelectedNode == m_kModels)
			{
				PLANTDetailModel kModel = new PLANTDetailModel();
				m_bEditNodeAfterCreationFlag = true;
				EditingPlant.AddComponent(kModel);
			}
			else if (ComponentDisplay.SelectedNode == m_kLeaves)
			{
				PLANTLeaf kLeaf = new PLANTLeaf();
				kLeaf.CreateInitialData();
				m_bEditNodeAfterCreationFlag = true;
				EditingPlant.AddComponent(kLeaf);
			}
			else if (ComponentDisplay.SelectedNode == m_kTemplates)
			{
				PLANTInstancedGraph kTemplate = new PLANTInstancedGraph();
				m_bEditNodeAfterCreationFlag = true;
				EditingPlant.AddComponent(kTemplate);
			}
		}

		/// <summary>
		/// Branch and leaf editors open modally with this window as owner, and foliage and detail
		/// model editors open modally with no explicit owner. A template does not open a dialog; it
		/// replaces the graph tree with its own graph instead.
		/// </summary>
		private void EditComponent(Object sender, System.EventArgs e)
		{
			// The Edit item is offered only for PLANTComponentTreeNode entries, so this cast
			// matches what the context menu allows.
			PLANTComponentTreeNode kTreeNode = (PLANTComponentTreeNode)ComponentDisplay.SelectedNode;

			if (kTreeNode.PLANTComponent is PLANTBranch)
			{
				PLANTBranchEditorDialog kEdit = new PLANTBranchEditorDialog((PLANTBranch)kTreeNode.PLANTComponent);
				kEdit.ShowDialog(this);
			}
			else if (kTreeNode.PLANTComponent is PLANTLeaf)
			{
				PLANTLeafEditorDialog kEdit = new PLANTLeafEditorDialog((PLANTLeaf)kTreeNode.PLANTComponent);
				kEdit.ShowDialog(this);
			}
			else if (kTreeNode.PLANTComponent is PLANTFoliage)
			{
				PLANTFoliageEditor kEdit = new PLANTFoliageEditor((PLANTFoliage)kTreeNode.PLANTComponent);
				kEdit.ShowDialog();
			}
			else if (kTreeNode.PLANTComponent is PLANTDetailModel)
			{
				PLANTDetailModelEditor kEdit = new PLANTDetailModelEditor((PLANTDetailModel)kTreeNode.PLANTComponent);
				kEdit.ShowDialog();
			}
			else if (kTreeNode.PLANTComponent is PLANTInstancedGraph)
			{
				// Editing a template replaces the graph tree with the template's graph. The banner
				// link restores m_kRootTreeNode.
				EditRootPanel.Visible = true;

				// The main tree's root node is still held in m_kRootTreeNode, so clearing the view
				// here does not lose it.
				TreeDisplay.Nodes.Clear();
				TreeDisplay.Nodes.Add(new PLANTInstancedGraphTreeNode((PLANTInstancedGraph)kTreeNode.PLANTComponent));
			}
		}

		/// <summary>
		/// Asks for confirmation first, and answering No changes nothing. The plant's Components
		/// list then decides which entries disappear from the category tree.
		/// </summary>
		private void DeleteComponent(Object sender, System.EventArgs e)
		{
			PLANTComponentTreeNode kTreeNode = (PLANTComponentTreeNode)ComponentDisplay.SelectedNode;

			if (MessageBox.Show(this, "Deleting this component will remove all copies from the assembler window.  Are you sure you wish to continue?", 
								"Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				// Removal goes through the plant, whose ComponentRemoved event takes the node out
				// of the category list.
				EditingPlant.RemoveComponent(kTreeNode.PLANTComponent);
			}
		}
		#endregion

		#region Component Display Treeview events
		/// <summary>
		/// Selecting on mouse press means a right click acts on the node under the cursor before
		/// MouseUp builds the menu. A click on empty space sets the selection to null, so no menu
		/// appears.
		/// </summary>
		private void ComponentDisplay_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{

			// Select the clicked node
			ComponentDisplay.SelectedNode = ComponentDisplay.GetNodeAt(e.X, e.Y);
		}

		/// <summary>
		/// Builds a new context menu on every right click from the selected node. A heading gets
		/// its one Add item, a component entry gets Edit and Delete, and any other node gets no
		/// menu because the menu stays empty.
		/// </summary>
		private void ComponentDisplay_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && ComponentDisplay.SelectedNode != null)
			{
				ContextMenu kContextMenu = new ContextMenu();

				if (ComponentDisplay.SelectedNode == m_kBranches)
				{
					kContextMenu.MenuItems.Add(new MenuItem("Add Branch", new EventHandler(AddComponent)));
				}
				else if (ComponentDisplay.SelectedNode == m_kFoliage)
				{
					kContextMenu.MenuItems.Add(new MenuItem("Add Foliage", new EventHandler(AddComponent)));
				}
				else if (ComponentDisplay.SelectedNode == m_kModels)
				{
					kContextMenu.MenuItems.Add(new MenuItem("Add Detail Model", new EventHandler(AddComponent)));
				}
				else if (ComponentDisplay.SelectedNode == m_kLeaves)
				{
					kContextMenu.MenuItems.Add(new MenuItem("Add Leaf", new EventHandler(AddComponent)));
				}
				else if (ComponentDisplay.SelectedNode == m_kTemplates)
				{
					kContextMenu.MenuItems.Add(new MenuItem("Add Template", new EventHandler(AddComponent)));
				}
				else if (ComponentDisplay.SelectedNode is PLANTComponentTreeNode)
				{
					kContextMenu.MenuItems.Add(new MenuItem("Edit", new EventHandler(EditComponent)));
					kContextMenu.MenuItems.Add(new MenuItem("Delete", new EventHandler(DeleteComponent)));
				}

				if (kContextMenu.MenuItems.Count > 0)
				{
					kContextMenu.Show(ComponentDisplay, new Point(e.X, e.Y));
				}
			}
		}

		/// <summary>
		/// Maps the component's type to its heading and appends a tree node for it, so a heading
		/// lists its components in the order they were added. Objects of any other type get no
		/// entry. When the creation flag is set, the heading is expanded first so the new node is
		/// visible when its label edit begins.
		/// </summary>
		private void HandleComponentAdded(object sender, PLANTEventArgs e)
		{
			TreeNode kParent = null;

			if (e.PLANTObject is PLANTBranch)
			{
				kParent = m_kBranches;
			}
			else if (e.PLANTObject is PLANTLeaf)
			{
				kParent = m_kLeaves;
			}
			else if (e.PLANTObject is PLANTFoliage)
			{
				kParent = m_kFoliage;
			}
			else if (e.PLANTObject is PLANTDetailModel)
			{
				kParent = m_kModels;
			}
			else if (e.PLANTObject is PLANTInstancedGraph)
			{
				kParent = m_kTemplates;
			}

			if (kParent != null)
			{
				PLANTComponentTreeNode kNode = new PLANTComponentTreeNode((PLANTComponent)e.PLANTObject);
				kParent.Nodes.Add(kNode);

				if (m_bEditNodeAfterCreationFlag == true)
				{
					kParent.Expand();
					// Starts label editing right after creation so the user names the new
					// component at once.
					kNode.BeginEdit();
					m_bEditNodeAfterCreationFlag = false;
				}
			}
		}

		/// <summary>
		/// Finds the heading by the same type checks as HandleComponentAdded and removes the first
		/// child whose component compares equal to the removed object. If no child matches, or the
		/// type fits no heading, the tree is left unchanged.
		/// </summary>
		private void HandleComponentRemoved(object sender, PLANTEventArgs e)
		{
			TreeNode kParent = null;

			if (e.PLANTObject is PLANTBranch)
			{
				kParent = m_kBranches;
			}
			else if (e.PLANTObject is PLANTLeaf)
			{
				kParent = m_kLeaves;
			}
			else if (e.PLANTObject is PLANTFoliage)
			{
				kParent = m_kFoliage;
			}
			else if (e.PLANTObject is PLANTDetailModel)
			{
				kParent = m_kModels;
			}
			else if (e.PLANTObject is PLANTInstancedGraph)
			{
				kParent = m_kTemplates;
			}

			if (kParent != null)
			{
				PLANTComponentTreeNode kTreeNode = null;
				// Category nodes hold only PLANTComponentTreeNode children, so this typed foreach
				// does not fail on its cast.
				foreach (PLANTComponentTreeNode kNode in kParent.Nodes)
				{
					if (kNode.PLANTComponent == (PLANTComponent)e.PLANTObject)
					{
						kTreeNode = kNode;
						break;
					}
				}
				if (kTreeNode != null)
				{
					kParent.Nodes.Remove(kTreeNode);
				}
			}
		}

		#endregion
		#region	Tree Display Treeview events
		/// <summary>
		/// Same select-on-press as ComponentDisplay, so the right-click menu and the Delete key act
		/// on the node under the cursor.
		/// </summary>
		private void TreeDisplay_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeDisplay.SelectedNode = TreeDisplay.GetNodeAt(e.X, e.Y);
		}

		/// <summary>
		/// The menu depends on the node type. Example: on a graph node in a plant with two branches
		/// and one leaf, the menu shows a Branches submenu with two names and a Leaves submenu with
		/// one, then a separator, then Add Simple Node. On a node component that holds a branch, it
		/// shows Add Simple Node and Add Branch Node.
		/// </summary>
		private void TreeDisplay_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right && TreeDisplay.SelectedNode != null)
			{
				ContextMenu kContextMenu = new ContextMenu();

				if (TreeDisplay.SelectedNode is PLANTNodeTreeNode)
				{
					MenuItem kBranchMenuItem = new MenuItem("Add Branch");
					MenuItem kLeafMenuItem = new MenuItem("Add Leaf");
					MenuItem kFoliageMenuItem = new MenuItem("Add Foliage");
					MenuItem kModelMenuItem = new MenuItem("Add Detail Model");
					MenuItem kTemplateMenuItem = new MenuItem("Add Template");
					
					// A category submenu is attached on its first entry only. The Parent check
					// stops it being added twice, and empty categories never appear.
					foreach (PLANTComponent kComponent in EditingPlant.Components)
					{
						MenuItem kMenuItem = new MenuItem(kComponent.Name);
						kMenuItem.Click += new EventHandler(AddComponentReference);

						if (kComponent is PLANTBranch)
						{
							kBranchMenuItem.MenuItems.Add(kMenuItem);
							if (kBranchMenuItem.Parent == null)
							{
								kContextMenu.MenuItems.Add(kBranchMenuItem);
							}
						}
						else if (kComponent is PLANTFoliage)
						{
							kFoliageMenuItem.MenuItems.Add(kMenuItem);
							if (kFoliageMenuItem.Parent == null)
							{
								kContextMenu.MenuItems.Add(kFoliageMenuItem);
							}
						}
						else if (kComponent is PLANTDetailModel)
						{
							kModelMenuItem.MenuItems.Add(kMenuItem);
							if (kModelMenuItem.Parent == null)
							{
								kContextMenu.MenuItems.Add(kModelMenuItem);
							}
						}
						else if (kComponent is PLANTLeaf)
						{
							kLeafMenuItem.MenuItems.Add(kMenuItem);
							if (kLeafMenuItem.Parent == null)
							{
								kContextMenu.MenuItems.Add(kLeafMenuItem);
							}
						}
						else if (kComponent is PLANTInstancedGraph)
						{
							kTemplateMenuItem.MenuItems.Add(kMenuItem);
							if (kTemplateMenuItem.Parent == null)
							{
								kContextMenu.MenuItems.Add(kTemplateMenuItem);
							}
						}
					}

					// The separator is added only when at least one component submenu exists above
					// it.
					if (kContextMenu.MenuItems.Count > 0)
					{
						kContextMenu.MenuItems.Add("-");
					}
					kContextMenu.MenuItems.Add("Add Simple Node", new EventHandler(AddSimpleNodeToNode));
				}
				else if (TreeDisplay.SelectedNode is PLANTNodeComponentTreeNode)
				{
					PLANTNodeComponent kNodeComponent = ((PLANTNodeComponentTreeNode)TreeDisplay.SelectedNode).PLANTNodeComponent;
					// The is-test gives false when Component is null, so this line does not throw
					// before the null check below.
					bool bIsBranch = kNodeComponent.Component is PLANTBranch;

					// The add items are offered only when the node component holds a component.
					if (kNodeComponent.Component != null)
					{
						kContextMenu.MenuItems.Add("Add Simple Node", new EventHandler(AddSimpleNode));
						if (bIsBranch == true)
						{
							kContextMenu.MenuItems.Add("Add Branch Node", new EventHandler(AddBranchNode));
						}
					}
				}

				if (kContextMenu.MenuItems.Count > 0)
				{
					kContextMenu.Show(TreeDisplay, new Point(e.X, e.Y));
				}
			}
		}

		/// <summary>
		/// Attaches an existing plant component to the selected graph node by wrapping it in a new
		/// PLANTNodeComponent. If the node is null, or no component has the clicked item's text as
		/// its name, nothing is added and nothing is redrawn. The views are re-rendered after the
		/// change so the preview shows the new part.
		/// </summary>
		private void AddComponentReference(object sender, EventArgs e)
		{
			PLANTNodeTreeNode kTreeNode = (PLANTNodeTreeNode)TreeDisplay.SelectedNode;
			PLANTNode kNode = kTreeNode.PLANTNode;
			// The component is looked up by the menu item's text, so the item's text must stay the
			// component's name.
			PLANTComponent kComponent = m_kEditingPlant.GetComponent(((MenuItem)sender).Text);

			if (kNode != null && kComponent != null)
			{
				PLANTNodeComponent kNodeComponent = new PLANTNodeComponent();
				kNodeComponent.Component = kComponent;
				kTreeNode.EditAfterCreation = true;
				kNode.AddComponent(kNodeComponent);
				World.RenderAllCameras();
			}
		}

		/// <summary>
		/// Puts a new PLANTSimpleNode straight into the selected node component's node list.
		/// AddSimpleNodeToNode instead has to wrap the new node, because it adds to a node.
		/// </summary>
		private void AddSimpleNode(object sender, EventArgs e)
		{
			PLANTNode kNode = new PLANTSimpleNode();
			PLANTNodeComponentTreeNode kTreeNode = (PLANTNodeComponentTreeNode)TreeDisplay.SelectedNode;
			kTreeNode.EditAfterCreation = true;
			kTreeNode.PLANTNodeComponent.AddNode(kNode);
			World.RenderAllCameras();
  		}

		/// <summary>
		/// A graph node takes node components as children, so the new simple node is wrapped in a
		/// PLANTNodeComponent whose Component is that node before it is added.
		/// </summary>
		private void AddSimpleNodeToNode(object sender, EventArgs e)
		{
			PLANTNodeTreeNode kTreeNode = (PLANTNodeTreeNode)TreeDisplay.SelectedNode;
			PLANTNodeComponent kNodeComponent = new PLANTNodeComponent();
			kNodeComponent.Component = new PLANTSimpleNode();
			kTreeNode.EditAfterCreation = true;
			kTreeNode.PLANTNode.AddComponent(kNodeComponent);
			World.RenderAllCameras();
		}

		/// <summary>
		/// Works like AddSimpleNode but adds a PLANTBranchNode. TreeDisplay_MouseUp offers it only
		/// when the selected node component holds a branch.
		/// </summary>
		private void AddBranchNode(object sender, EventArgs e)
		{
			PLANTNode kNode = new PLANTBranchNode();
			PLANTNodeComponentTreeNode kTreeNode = (PLANTNodeComponentTreeNode)TreeDisplay.SelectedNode;
			kTreeNode.EditAfterCreation = true;
			kTreeNode.PLANTNodeComponent.AddNode(kNode);
			World.RenderAllCameras();
		}

		/// <summary>
		/// Any active edit mode belongs to the previous selection, so it is torn down first, in the
		/// same order NewDocument uses. Only then is the new selection shown.
		/// </summary>
		private void TreeDisplay_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (m_bEditMode == true)
			{
				PLANTNodeComponentEditMode kEditMode;
				kEditMode = (PLANTNodeComponentEditMode)ViewPanel.PopMode(0);
				kEditMode.AxisControl.Delete();
				ViewPanel.PopMode(1);
				ViewPanel.PopMode(2);
				World.Widgets.Clear();
				m_bEditMode = false;
			}

			// Category headings are plain TreeNodes; only PLANTTreeNode selections update the
			// properties and the preview.
			if (TreeDisplay.SelectedNode is PLANTTreeNode)
			{
				// Selecting a node component that has a parent replaces the preview target and
				// starts edit mode. Example: a component under a node that itself has a parent
				// previews that grandparent, so the component is seen in context.
				PLANTObject kSelectedObject = ((PLANTTreeNode)TreeDisplay.SelectedNode).PLANTObject;

				PropertyBox.SelectedObject = kSelectedObject;

				if (kSelectedObject is PLANTNodeComponent)
				{
					// For a node component with a parent, the preview shows its grandparent when
					// there is one, otherwise its parent. The same edit mode is then pushed on
					// views 0, 1 and 2 so the gizmo works in each view.
					if (kSelectedObject.Parent != null)
					{
						if (kSelectedObject.Parent.Parent != null)
						{
							RenderObject = kSelectedObject.Parent.Parent;
						}
						else
						{
							RenderObject = kSelectedObject.Parent;
						}
						PLANTNodeComponentEditMode kEditMode = new PLANTNodeComponentEditMode();
						kEditMode.Parent = ViewPanel.GetViewPanel(0);
						kEditMode.Component = (PLANTNodeComponent)kSelectedObject;
						kEditMode.PropertyBox = PropertyBox;
						ViewPanel.PushMode(0, kEditMode);
						ViewPanel.PushMode(1, kEditMode);
						ViewPanel.PushMode(2, kEditMode);
						m_bEditMode = true;
					}
					else 
					{
						RenderObject = kSelectedObject;
					}
				}
				else
				{
					RenderObject = kSelectedObject;
				}

				// Redraws after the preview target or edit mode changed. Selecting a heading or
				// another plain node skips this and leaves the preview as it was.
				World.RenderAllCameras();
			}
		}

        /// <summary>
        /// Shared by both trees. A rejected label sets CancelEdit, so the tree puts the old text
        /// back, and an accepted label is stored on the object's Name, which later menus and
        /// lookups read.
        /// </summary>
        private void Tree_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
        {
            if (e.CancelEdit == false)
            {
                // Roots and category headings (no parent, or not a PLANTTreeNode) cannot be
                // renamed. An empty label or a null label, as when editing is cancelled, is
                // rejected too.
                if (e.Node is PLANTTreeNode && e.Node.Parent != null && e.Label != null && e.Label.Length > 0)
                {
                    ((PLANTTreeNode)e.Node).PLANTObject.Name = e.Label;
                }
                else
                {
                    e.CancelEdit = true;
                }
            }
        }

        /// <summary>
        /// Leaves template editing. The template's tree node is dropped, and the main tree returns
        /// with the banner hidden.
        /// </summary>
        private void EditRootButton_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            EditRootPanel.Visible = false;

            TreeDisplay.Nodes.Clear();
            // Re-adds the saved main root node, so any expansion state it held is kept.
            TreeDisplay.Nodes.Add(m_kRootTreeNode);
        }

        private void TreeDisplay_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteSelectedTreeNode();
            }
        }

		/// <summary>
		/// Detaches the selected graph object from its parent and destroys its remote side. This
		/// method does not touch the tree view itself. The Parent check on the tree node comes
		/// first because top-level nodes may not be PLANT objects with parents.
		/// </summary>
		private void DeleteSelectedTreeNode()
		{
			// Top-level nodes (the plant root or the shown template) are never deleted.
			if (TreeDisplay.SelectedNode != null && TreeDisplay.SelectedNode.Parent != null)
			{
				PLANTObject kObject = ((PLANTTreeNode)TreeDisplay.SelectedNode).PLANTObject;

				// Objects with no parent cannot be detached, so they are left alone.
				if ((kObject != null) && (kObject.Parent != null))
				{
					if (kObject is PLANTNodeComponent)
					{
						((PLANTNode)kObject.Parent).RemoveComponent((PLANTNodeComponent)kObject);
						kObject.DestroyRemote();
					}
					else if (kObject is PLANTNode)
					{
						// A node's parent is taken to be a PLANTNodeComponent. This matches how
						// the add and paste code here places nodes: either as a component's
						// Component or in its node list.
						PLANTNodeComponent kParent = (PLANTNodeComponent)kObject.Parent;

						// A node that is its node component's own Component goes away with its
						// wrapper. Otherwise it is only taken out of the node component's node
						// list.
						if (kParent.Component == kObject)
						{
							((PLANTNode)kParent.Parent).RemoveComponent(kParent);
							kParent.DestroyRemote();
						}
						else
						{
							kParent.RemoveNode((PLANTNode)kObject);
							kObject.DestroyRemote();
						}
					}
				}
			}
		}

        private void TreeDisplay_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            // Top-level nodes cannot be dragged. The tree node itself is the drag data, and
            // DragOver and DragDrop look it up by its type.
            if ((TreeDisplay.SelectedNode != null) && (TreeDisplay.Nodes.Contains(TreeDisplay.SelectedNode) == false))
            {
                DoDragDrop(TreeDisplay.SelectedNode, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Moves graph objects by detaching them from their old parent and attaching them to the
        /// drop target. The drag data is the dragged tree node, so each branch reads it back by
        /// type to tell a node component from a node.
        /// </summary>
        private void TreeDisplay_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // TreeDisplay sits below EditRootPanel, so while the template banner is showing its
            // height is subtracted to line the point up with the tree's rows.
            int nOffset = EditRootPanel.Visible == true ? EditRootPanel.Height : 0;
            // The offset is applied to the screen point before PointToClient, and the result is
            // used as a TreeDisplay coordinate.
            Point kFormCoordinate = PointToClient(new Point(e.X, e.Y - nOffset));
            PLANTTreeNode kNode = (PLANTTreeNode)TreeDisplay.GetNodeAt(kFormCoordinate);

            // Dropping on empty space or on the dragged node itself does nothing.
            if (kNode == null || kNode == TreeDisplay.SelectedNode)
            {
                return;
            }

            e.Effect = DragDropEffects.None;

            // Moving a node component keeps the same object: it is removed from its old node and
            // added to the target node, so its nodes travel with it.
            if (e.Data.GetData(typeof(PLANTNodeComponentTreeNode)) != null)
            {
                PLANTNodeComponentTreeNode kDragTreeNode = (PLANTNodeComponentTreeNode)e.Data.GetData(typeof(PLANTNodeComponentTreeNode));
                PLANTNodeComponent kDragNodeComponent = kDragTreeNode.PLANTNodeComponent;

                // A node component may only be dropped on a node. The Contains check stops it
                // being dropped into its own subtree, which would make a cycle.
                if (kNode is PLANTNodeTreeNode && kDragTreeNode.PLANTNodeComponent.Contains(kNode.PLANTObject) == false)
                {
                    ((PLANTNode)kDragNodeComponent.Parent).RemoveComponent(kDragNodeComponent);
                    ((PLANTNodeTreeNode)kNode).PLANTNode.AddComponent(kDragNodeComponent);
                }
            }
            else if (e.Data.GetData(typeof(PLANTNodeTreeNode)) != null)
            {
                PLANTNodeTreeNode kDragTreeNode = (PLANTNodeTreeNode)e.Data.GetData(typeof(PLANTNodeTreeNode));
                PLANTNode kDragNode = kDragTreeNode.PLANTNode;

                // The Contains check refuses targets inside the dragged node's own subtree, which
                // would otherwise form a cycle.
                if (kDragTreeNode.PLANTNode.Contains(kNode.PLANTObject) == false)
                {
                    PLANTNodeComponent kParent = (PLANTNodeComponent)kDragTreeNode.PLANTNode.Parent;

                    // The dragged node is detached the same way as in DeleteSelectedTreeNode. The
                    // old wrapper is destroyed when the node was its Component.
                    if (kParent.Component == kDragTreeNode.PLANTNode)
                    {
                        ((PLANTNode)kParent.Parent).RemoveComponent(kParent);
                        kParent.DestroyRemote();
                    }
                    else
                    {
                        kParent.RemoveNode(kDragTreeNode.PLANTNode);
                    }

                    // Dropped on a node, the moved node gets a new wrapper component. Dropped on a
                    // node component, it joins that component's node list.
                    if (kNode is PLANTNodeTreeNode)
                    {
                        PLANTNodeComponent kNewPLANTNodeComponent = new PLANTNodeComponent();
                        kNewPLANTNodeComponent.Component = kDragNode;
                        ((PLANTNodeTreeNode)kNode).PLANTNode.AddComponent(kNewPLANTNodeComponent);
                    }
                    else if (kNode is PLANTNodeComponentTreeNode)
                    {
                        ((PLANTNodeComponentTreeNode)kNode).PLANTNodeComponent.AddNode(kDragNode);
                    }
                }
            }

        }

        /// <summary>
        /// Runs repeatedly during a drag and only sets the cursor effect. Targets it leaves at None
        /// show the no-drop cursor.
        /// </summary>
        private void TreeDisplay_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            int nOffset = EditRootPanel.Visible == true ? EditRootPanel.Height : 0;
            Point kFormCoordinate = PointToClient(new Point(e.X, e.Y - nOffset));
            PLANTTreeNode kNode = (PLANTTreeNode)TreeDisplay.GetNodeAt(kFormCoordinate);

            if (kNode == null || kNode == TreeDisplay.SelectedNode)
            {
                return;
            }

            // These rules must match TreeDisplay_DragDrop. Only targets accepted here get the Move
            // cursor.
            e.Effect = DragDropEffects.None;

            if (e.Data.GetData(typeof(PLANTNodeComponentTreeNode)) != null)
            {
                PLANTNodeComponentTreeNode kDragTreeNode = (PLANTNodeComponentTreeNode)e.Data.GetData(typeof(PLANTNodeComponentTreeNode));

                if (kNode is PLANTNodeTreeNode && kDragTreeNode.PLANTNodeComponent.Contains(kNode.PLANTObject) == false)
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
            else if (e.Data.GetData(typeof(PLANTNodeTreeNode)) != null)
            {
                PLANTNodeTreeNode kDragTreeNode = (PLANTNodeTreeNode)e.Data.GetData(typeof(PLANTNodeTreeNode));

                if (kDragTreeNode.PLANTNode.Contains(kNode.PLANTObject) == false)
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
        }

        /// <summary>
        /// Title and file name are reset so the next Save asks for a path. NewDocument(true) runs
        /// before the new plant is assigned so the old trees and headings are cleared before the
        /// setter fills them.
        /// </summary>
        private void MenuFileNew_Click(object sender, System.EventArgs e)
        {
            NewDocument(true);
            EditingPlant = new PLANTPlant();

            this.Text = "PLANT - Untitled";
            m_sCurrentFileName = string.Empty;

            World.RenderAllCameras();
        }
        /// <summary>
        /// Only .plant files are listed. Cancelling the dialog leaves the current document as it
        /// is.
        /// </summary>
        private void MenuFileOpen_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog kFile = new OpenFileDialog();
            kFile.AddExtension = true;
            kFile.CheckFileExists = true;
            kFile.CheckPathExists = true;
            kFile.Filter = @"PLANT Files (*.plant)|*.plant";

            if (kFile.ShowDialog() == DialogResult.OK)
            {
                LoadFile(kFile.FileName);
            }
        }

        /// <summary>
        /// The plant is extracted from the loaded file before the dialog is reset. Fixup is given
        /// the file only after EditingPlant has been assigned and the plant's components are in the
        /// trees.
        /// </summary>
        private void LoadFile(string sFilename)
        {
            // The result is cast to PLANTFile. If the loader returns a holder of another type, the
            // cast throws.
            IPropertyHolder kObject = TeslaClient.Instance.LoadTerrainFile(sFilename);
            bool bLoadSuccessful = false;

            if (kObject != null)
            {
                PLANTFile kFile = (PLANTFile)kObject;
                PLANTPlant kPlant = kFile.ExtractPlant();

                if (kPlant != null)
                {
                    bLoadSuccessful = true;

                    // The current document is cleared only after the plant is extracted, so a
                    // failed load leaves it as it was.
                    NewDocument(false);

                    EditingPlant = kPlant;
                    kPlant.Fixup(kFile);

                    World.RenderAllCameras();

                    m_sCurrentFileName = sFilename;
                    this.Text = "PLANT - " + m_sCurrentFileName;
                }
            }

            // One message covers both failures: a null object from the loader and a file whose
            // ExtractPlant returned null.
            if (bLoadSuccessful == false)
            {
                MessageBox.Show(this, "Error loading file.  File load returned a NULL object.", "Error");
            }
        }

        private void MenuFileSave_Click(object sender, System.EventArgs e)
        {
            // An untitled document (empty file name) is sent to Save As.
            if (m_sCurrentFileName.Length > 0)
            {
                SaveFile(m_sCurrentFileName);
            }
            else
            {
                // Both handler arguments are ignored, so null is passed.
                MenuFileSaveAs_Click(null, null);
            }
        }
        /// <summary>
        /// Cancelling the dialog saves nothing. A chosen path goes through SaveFile, which becomes
        /// the current file name after a successful save.
        /// </summary>
        private void MenuFileSaveAs_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog kFile = new SaveFileDialog();
            kFile.AddExtension = true;
            kFile.Filter = @"PLANT Files (*.plant)|*.plant";

            if (kFile.ShowDialog() == DialogResult.OK)
            {
                SaveFile(kFile.FileName);
            }
        }

        /// <summary>
        /// Renames the plant after the target file, saves it through the client, and then records
        /// the path as the current file and shows it in the title.
        /// </summary>
        private void SaveFile(string sFilename)
        {
            // Refuses to overwrite a read-only file. A file that does not exist yet is allowed.
            if (System.IO.File.Exists(sFilename) == true && 
                (System.IO.File.GetAttributes(sFilename) & System.IO.FileAttributes.ReadOnly) > 0)
            {
                MessageBox.Show(this, "File is read only.  Cannot save.", "Error");
                return;
            }

            // The plant name is the file name after the last slash or backslash, extension included, cut to
            // 32 characters. "C:\p\oak.plant" gives "oak.plant". With neither, LastIndexOfAny
            // returns -1 and the whole string is used. A 40-character name keeps its first 32.
            string sName = sFilename.Substring(sFilename.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
            if (sName.Length > 32)
            {
                sName = sName.Substring(0, 32);
            }

            // The plant's name is replaced on every save, so a name set elsewhere is overwritten
            // by the file name.
            EditingPlant.Name = sName;
            TeslaClient.Instance.SavePlantFile(EditingPlant, sFilename);

            m_sCurrentFileName = sFilename;
            this.Text = "PLANT - " + m_sCurrentFileName;
        }

        private void MenuFileExit_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void MenuViewRegrow_Click(object sender, System.EventArgs e)
        {
            // A new random seed regrows the same structure with different random choices.
            EditingPlant.RefreshRandomSeed();
            World.RenderAllCameras();
        }

        private void MenuViewShowRoot_Click(object sender, System.EventArgs e)
        {
            MenuViewShowRoot.Checked = !MenuViewShowRoot.Checked;
            // Reassigning re-runs the RenderObject setter so the new show-root state takes effect.
            RenderObject = RenderObject;
            World.RenderAllCameras();
        }

		private void menuInfoGetVIFSize_Click(object sender, System.EventArgs e)
		{
			// Refreshes the plant from the remote side so VIFSize is current before it is shown.
			EditingPlant.QueryRemote();

			MessageBox.Show(this, "VIF Size: " + EditingPlant.VIFSize, "VIF Size");
		}

        private void MenuEditCut_Click(object sender, System.EventArgs e)
        {
            if (TreeDisplay.SelectedNode != null)
            {
                // The clipboard holds the object as a serialized string, kept after the
                // application exits. Cut then deletes the node, and a top-level node is copied but
                // not removed.
                Clipboard.SetDataObject(GenericSerializer.SerializeObject(((PLANTTreeNode)TreeDisplay.SelectedNode).PLANTObject), true);
                // The object is serialized before it is deleted, so the clipboard holds it as it
                // was before it was detached and its remote side destroyed.
                DeleteSelectedTreeNode();
                ViewPanel.Refresh();
            }
        }

        /// <summary>
        /// Copies without deleting. The selected object is stored as a serialized string, so a
        /// later paste creates an object from that text.
        /// </summary>
        private void MenuEditCopy_Click(object sender, System.EventArgs e)
        {
            if (TreeDisplay.SelectedNode != null)
            {
                Clipboard.SetDataObject(GenericSerializer.SerializeObject(((PLANTTreeNode)TreeDisplay.SelectedNode).PLANTObject), true);
            }
        }

        /// <summary>
        /// Reads a string from the clipboard and deserializes it. An empty clipboard, text that
        /// gives no object, or an object that fits the selected target changes nothing except a
        /// view refresh.
        /// </summary>
        private void MenuEditPaste_Click(object sender, System.EventArgs e)
        {
            if (TreeDisplay.SelectedNode != null)
            {
                PLANTObject kSelectedObject = ((PLANTTreeNode)TreeDisplay.SelectedNode).PLANTObject;
                string sData;

                sData = (string)Clipboard.GetDataObject().GetData(typeof(string));

                if (sData != null && sData.Length > 0)
                {
                    object kObject = GenericSerializer.UnserializeObject(sData);

                    if (kObject != null)
                    {
                        // A pasted node goes straight into a node component, or into a new wrapper
                        // component under a node. A node component can only go under a node, and
                        // any other pairing is ignored. Fixup runs after the object is attached.
                        if (kObject is PLANTNode)
                        {
                            // Example: a copied node pasted onto a node component joins that
                            // component's node list directly. The same node pasted onto a graph
                            // node is wrapped in a new node component first, and Fixup runs on the
                            // wrapper.
                            if (kSelectedObject is PLANTNodeComponent)
                            {
                                ((PLANTNodeComponent)kSelectedObject).AddNode((PLANTNode)kObject);
                                ((PLANTObject)kObject).Fixup();
                            }
                            else if (kSelectedObject is PLANTNode)
                            {
                                PLANTNodeComponent kNodeComponent = new PLANTNodeComponent();
                                kNodeComponent.Component = (PLANTNode)kObject;
                                ((PLANTNode)kSelectedObject).AddComponent(kNodeComponent);
                                kNodeComponent.Fixup();
                            }
                        }
                        else if (kObject is PLANTNodeComponent)
                        {
                            if (kSelectedObject is PLANTNode)
                            {
                                ((PLANTNode)kSelectedObject).AddComponent((PLANTNodeComponent)kObject);
                                ((PLANTObject)kObject).Fixup();
                            }
                        }
                    }
                }
                ViewPanel.Refresh();
            }
        }

        /// <summary>
        /// Any edit in the property box redraws all cameras so the preview matches the new values.
        /// </summary>
        private void PropertyBox_ObjectChanged_1(object sender, System.EventArgs e)
        {
            World.RenderAllCameras();
        }

        /// <summary>
        /// Opens the cull values dialog for the current plant modally. It is given the plant object
        /// itself.
        /// </summary>
        private void menuEditCullValues_Click(object sender, System.EventArgs e)
        {
            PLANTCullFactosrDialog kDialog = new PLANTCullFactosrDialog(EditingPlant);
            kDialog.ShowDialog();
        }

        /// <summary>
        /// Opens the instance editor for the current plant modally, with this window as owner.
        /// </summary>
        private void menuInfoEditInstances_Click(object sender, System.EventArgs e)
        {
            PLANTInstanceEditor kEditor = new PLANTInstanceEditor(EditingPlant);
            kEditor.ShowDialog(this);
        }

        /// <summary>
        /// Opens the master texture dialog for the current plant modally, with no explicit owner.
        /// </summary>
        private void menuPlantDataSetMasterTexture_Click(object sender, System.EventArgs e)
        {
            PLANTMasterTextureDialog kDialog = new PLANTMasterTextureDialog(EditingPlant);
            kDialog.ShowDialog();
        }
        #endregion
	}
}
