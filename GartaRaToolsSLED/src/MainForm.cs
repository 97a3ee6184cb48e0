using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using Crownwood.Magic.Docking;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Dialogs.Logic;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Common.Collections;
using GartaRa.Common.Controls;
namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Main application window.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region Member Variables

		/// <summary>
		/// Dialogs
		/// </summary>
		public ActionSetDlg ActionSetDlg = null;
		public BlockingConditionalDlg BlockingConditionalDlg = null;
		public BranchingConditionalDlg BranchingConditionalDlg = null;
		public TimeDelayDlg TimeDelayDlg = null;
		public GateDlg GateDlg = null;
		public SequenceStartDlg SequenceStartDlg = null;
		public VariablesDlg VariablesDlg = null;
		public GoalsDlg GoalsDlg = null;
		public MissionPropertiesDlg MissionPropertiesDlg = null;

		/// <summary>
		/// The palette manager
		/// </summary>
		public PaletteManager PaletteManager = null;

		/// <summary>
		/// The PropertyEditor
		/// </summary>
		private GartaRa.Common.Controls.PropertyEditor m_PropertyEditor = null;

		/// <summary>
		/// GroupsDlg
		/// </summary>
		private GartaRa.Tools.SLED.Dialogs.GroupsDlg m_kGroupsDlg = null;
		/// <summary>
		/// TargetGroupsDlg
		/// </summary>
		private GartaRa.Tools.SLED.Dialogs.TargetGroupsDlg m_kTargetGroupsDlg = null;

		/// <summary>
		/// HTML help window
		/// </summary>
		private HelpWindow m_kHelpDlg = null;

		/// <summary>
		/// Object visibility/filter object
		/// </summary>
		private GartaRa.Tools.SLED.Data.TraitHolderFilter m_ObjectFilter = new GartaRa.Tools.SLED.Data.TraitHolderFilter();

		/// <summary>
		/// Name of the last activated document
		/// </summary>
		private string m_sLastActivatedChildName = System.String.Empty;
		/// <summary>
		/// The view whose palette layout is in place
		/// </summary>
		private Form m_kLayoutView = null;

		/// <summary>
		/// The preference file where our window positions are stored
		/// </summary>
		private static string m_sSLEDConfigFilename = "SLEDWindowPositions.config";
		/// <summary>
		/// AppDataDir is joined without a separator, so it must end with one.
		/// </summary>
		private static string SLED_CONFIG_FILE { get { return App.AppDataDir + m_sSLEDConfigFilename; } }

		/// <summary>
		/// inital filename
		/// </summary>
		private string m_sInitialFilename = null;
		private bool m_bTouch = false;
		/// <summary>
		/// true if the last call to SaveDocument wrote the document
		/// </summary>
		private bool m_bLastSaveSucceeded = false;

		/// <summary>
		/// mix only pallets
		/// </summary>
		private static string[] ms_kMIXOnlyPalletes = { "Pages", "Groups", "Target Groups", "Airfields", "Filtering Options" };
		/// <summary>
		/// evx only pallets
		/// </summary>
		private static string[] ms_kEVXOnlyPalletes = { "Habitat Palette", "Shadow Generator", "Vegetation", "Terrain Lighting",
														"Tools", "Brushes", "Habitat Layer Manager" };

		/// <summary>
		/// Global form variable
		/// </summary>
		public static MainForm theForm = null;

		/// <summary>
		/// The splash window shown while the app or a document is loading.
		/// </summary>
		private static GartaRa.Tools.SLED.Dialogs.Splash splashDlg = null;

		/// <summary>
		/// The object type tree
		/// </summary>
		private GartaRa.Tools.SLED.Controls.ObjectTypeTree m_kMissionObjectTypeTree;

		/// <summary>
		/// The mission object list control
		/// </summary>
		private GartaRa.Tools.SLED.Controls.ObjectList m_kMissionObjectList;

		/// <summary>
		/// The logic error dialog
		/// </summary>
		private GartaRa.Tools.SLED.Dialogs.Logic.LogicErrorDlg m_kLogicErrorDlg;

		/// <summary>
		/// The page navigator
		/// </summary>
		private GartaRa.Tools.SLED.Controls.PageNavigator m_kPageNavigator;

		#endregion Member Variables

		#region Public Static Properties
        /// <summary>
        /// returns the active SLED view
        /// </summary>
        public static SLEDView ActiveSLEDView
        {
            get
            {
                if( theForm != null )
                {
                    // The cast assumes every MDI child is a SLEDView; any other child type throws
                    // here and in ActiveSLEDDoc.
                    return (SLEDView)theForm.ActiveMdiChild;
                }
                return null;
            }
        }
		/// <summary>
		/// returns the Document of the currently active child
		/// </summary>
        public static SLEDDoc ActiveSLEDDoc
        {
            get
            {
                if (theForm != null && theForm.ActiveMdiChild != null)
                {
                    return ((SLEDView)theForm.ActiveMdiChild).Document;
                }
                return null;
            }
        }
		/// <summary>
		/// counts the number of documents open
		/// </summary>
		private static int m_iDocumentCount = 0;

		/// <summary>
		/// gets the placement view
		/// </summary>
		private PlacementView m_kPlacementView;

		/// <summary>
		/// gets the logic view
		/// </summary>
		private LogicView m_kLogicView;

		#endregion Public Static Properties

		#region public methods

		/// <summary>
		/// Sets the item to edit in the property editor
		/// </summary>
		/// <param name="item">item to edit</param>
		public static void SetEditObject(object item)
		{
			// Requires theForm to be set and OnLoad to have run, because the property editor is
			// created there. The same holds for GetEditObject and RefreshPropertyEditor.
			theForm.m_PropertyEditor.SelectedObject = item;
		}

		/// <summary>
		/// Gets the item to edit in the property editor
		/// </summary>
		/// <returns>item to edit</returns>
		public static object GetEditObject()
		{
			return theForm.m_PropertyEditor.SelectedObject;
		}

		/// <summary>
		/// Updates property editor to match current selected Objects properties.
		/// </summary>
		public static void RefreshPropertyEditor()
		{
			theForm.m_PropertyEditor.RefreshPropertyValues();
		}

        /// <summary>
        /// Called when any property gets changed, used to refesh the active view
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        private void PropertyEditorChanged(object o, System.EventArgs e)
        {
            MainForm.RefreshActiveView();
        }
                

        /// <summary>
        /// Displays the splash window
        /// </summary>
        public static void ShowSplash()
		{
			if( splashDlg == null ) splashDlg = new GartaRa.Tools.SLED.Dialogs.Splash();
			splashDlg.Show();
		}

        /// <summary>
        /// Hides the splash window
        /// </summary>
        public static void HideSplash()
		{
			if( splashDlg != null )
			{
				splashDlg.Hide();
			}
		}

		#endregion public methods


		/// <summary>
		/// Application entry point
		/// </summary>
		[STAThread]
		public static int Main(string[] args)
		{
            // The list includes this process, so more than one entry means another SLED is
            // running. Which process comes first in the array is up to the operating system.
            System.Diagnostics.Process[] pname = System.Diagnostics.Process.GetProcessesByName("SLED");
            //kill SLED if there is more than one instance of it
            if(pname.Length > 1)
            {
                System.Windows.Forms.MessageBox.Show("You already have another instance of SLED open. \nPlease save and close that application before opening another.", "Error");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
                
			// show splash as soon as possible
			ShowSplash();

			// init app
			App.Init();

			// Create the main form so its initialized
			theForm = new MainForm();

			// load mission after we start the app
			if( args.Length > 0 )
			{
				theForm.InitialFilename = args[ 0 ];
			}

			if( args.Length > 1 )
			{
				// The first argument is the file loaded at startup. A second argument of "touch",
				// in any case, turns on touch mode.
				if( args[ 1 ].ToLower() == "touch" )
				{
					theForm.Touch = true;
				}
			}

			// Run the application
			System.Windows.Forms.Application.Run(theForm);

			// shut down app
			App.Terminate();

			return 0; // ERROR_SUCCESS
		}

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuFileExit;
		private System.Windows.Forms.MenuItem menuFileNew;
		private System.Windows.Forms.MenuItem menuCascade;
		private System.Windows.Forms.MenuItem menuTileHorizontally;
		private System.Windows.Forms.MenuItem menuTileVertically;
		private System.Windows.Forms.MenuItem menuFileSave;
		private System.Windows.Forms.MenuItem menuFileOpen;
		private System.Windows.Forms.MenuItem menuFileClose;
		private System.Windows.Forms.MenuItem menuFileSaveAs;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuPalettes;
		private System.Windows.Forms.MenuItem menuTools;
		private System.Windows.Forms.MenuItem menuToolsVariables;
		private System.Windows.Forms.MenuItem menuToolsGoals;
		private System.Windows.Forms.MenuItem menuToolsMissionProperties;
		private System.Windows.Forms.MenuItem menuItemSeparator;
		private System.Windows.Forms.MenuItem menuItemCutawayViewPanel;
		private System.Windows.Forms.MenuItem menuItemToolTip;
		private System.Windows.Forms.MenuItem menuHelpHelp;
		private System.Windows.Forms.MenuItem menuHelpQuickTips;
		private System.Windows.Forms.MenuItem menuWindows;
		private System.Windows.Forms.MenuItem menuItemAboutSLED;
		private System.Windows.Forms.MenuItem menuItemHelpSeparator;

		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// tool tips on?
			bool bToolTipsSet;
			// Tool tips default to on when no preference is stored.
			GartaRa.Common.Collections.Preferences.Retrieve("ToolTipsOn", out bToolTipsSet, true);
			menuItemToolTip.Checked = bToolTipsSet;

			// size window to last size
			bool bMaximized;
			GartaRa.Common.Collections.Preferences.Retrieve("Maximized", out bMaximized, false);
			bool bMinimized;
			GartaRa.Common.Collections.Preferences.Retrieve("Minimized", out bMinimized, false);
			
			// A stored maximized state wins over minimized. The stored size is used only for a
			// normal window and defaults to 800 by 600.
			if (bMaximized)
			{
				this.WindowState = FormWindowState.Maximized;
			}
			else if (bMinimized)
			{
				this.WindowState = FormWindowState.Minimized;
			}
			else
			{
				int iMainFormHeight;
				GartaRa.Common.Collections.Preferences.Retrieve("MainFormHeight", out iMainFormHeight, 600);
				int iMainFormWidth;
				GartaRa.Common.Collections.Preferences.Retrieve("MainFormWidth", out iMainFormWidth, 800);
				Size = new Size(iMainFormWidth, iMainFormHeight);
				// The stored size is in pixels already; scaling it to the font again at load
				// (Mono's font is wider) would widen the window at every start.
				AutoScale = false;
            
			}

            // create HelpDlg, but dont show it
			m_kHelpDlg = new HelpWindow();

			// Save, Save As and Close stay disabled until a document is created or opened.
			menuFileSave.Enabled = false;
			menuFileSaveAs.Enabled = false;
			menuFileClose.Enabled = false;
		}

		#region Public member properties

		public GartaRa.Tools.SLED.Controls.ObjectTypeTree MissionObjectTypeTree
		{
			get
			{
				return m_kMissionObjectTypeTree;
			}
		}

		public GartaRa.Tools.SLED.Controls.ObjectList MissionObjectList
		{
			get
			{
				return m_kMissionObjectList;
			}
		}

		public GartaRa.Tools.SLED.Data.TraitHolderFilter ObjectFilter
		{
			get
			{
				return m_ObjectFilter;
			}
		}

		#endregion Public member properties


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuFile = new System.Windows.Forms.MenuItem();
			this.menuFileNew = new System.Windows.Forms.MenuItem();
			this.menuFileOpen = new System.Windows.Forms.MenuItem();
			this.menuFileClose = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuFileSave = new System.Windows.Forms.MenuItem();
			this.menuFileSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuFileExit = new System.Windows.Forms.MenuItem();
			this.menuTools = new System.Windows.Forms.MenuItem();
			this.menuToolsVariables = new System.Windows.Forms.MenuItem();
			this.menuToolsGoals = new System.Windows.Forms.MenuItem();
			this.menuToolsMissionProperties = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator = new System.Windows.Forms.MenuItem();
			this.menuItemCutawayViewPanel = new System.Windows.Forms.MenuItem();
			this.menuPalettes = new System.Windows.Forms.MenuItem();
			this.menuWindows = new System.Windows.Forms.MenuItem();
			this.menuCascade = new System.Windows.Forms.MenuItem();
			this.menuTileHorizontally = new System.Windows.Forms.MenuItem();
			this.menuTileVertically = new System.Windows.Forms.MenuItem();
			this.menuHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpHelp = new System.Windows.Forms.MenuItem();
			this.menuHelpQuickTips = new System.Windows.Forms.MenuItem();
			this.menuItemToolTip = new System.Windows.Forms.MenuItem();
			this.menuItemAboutSLED = new System.Windows.Forms.MenuItem();
			this.menuItemHelpSeparator = new System.Windows.Forms.MenuItem();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuFile,
																					  this.menuTools,
																					  this.menuPalettes,
																					  this.menuWindows,
																					  this.menuHelp});
			// 
			// menuFile
			// 
			this.menuFile.Index = 0;
			this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuFileNew,
																					 this.menuFileOpen,
																					 this.menuFileClose,
																					 this.menuItem2,
																					 this.menuFileSave,
																					 this.menuFileSaveAs,
																					 this.menuItem4,
																					 this.menuFileExit});
			this.menuFile.Text = "&File";
			// 
			// menuFileNew
			// 
			this.menuFileNew.Index = 0;
			this.menuFileNew.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.menuFileNew.Text = "&New";
			this.menuFileNew.Click += new System.EventHandler(this.menuFileNew_Click);
			// 
			// menuFileOpen
			// 
			this.menuFileOpen.Index = 1;
			this.menuFileOpen.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.menuFileOpen.Text = "&Open...";
			this.menuFileOpen.Click += new System.EventHandler(this.menuFileOpen_Click);
			// 
			// menuFileClose
			// 
			this.menuFileClose.Index = 2;
			this.menuFileClose.Text = "&Close";
			this.menuFileClose.Click += new System.EventHandler(this.menuFileClose_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.Text = "-";
			// 
			// menuFileSave
			// 
			this.menuFileSave.Index = 4;
			this.menuFileSave.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.menuFileSave.Text = "&Save";
			this.menuFileSave.Click += new System.EventHandler(this.menuFileSave_Click);
			// 
			// menuFileSaveAs
			// 
			this.menuFileSaveAs.Index = 5;
			this.menuFileSaveAs.Text = "Save &As...";
			this.menuFileSaveAs.Click += new System.EventHandler(this.menuFileSaveAs_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 6;
			this.menuItem4.Text = "-";
			// 
			// menuFileExit
			// 
			this.menuFileExit.Index = 7;
			this.menuFileExit.Text = "E&xit";
			this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
			// 
			// menuTools
			// 
			this.menuTools.Index = 1;
			this.menuTools.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuToolsVariables,
																					   this.menuToolsGoals,
																					   this.menuToolsMissionProperties,
																					   this.menuItemSeparator,
																					   this.menuItemCutawayViewPanel});
			this.menuTools.MergeOrder = 20;
			this.menuTools.Text = "&Tools";
			// 
			// menuToolsVariables
			// 
			this.menuToolsVariables.Index = 0;
			this.menuToolsVariables.Text = "&Variables...";
			this.menuToolsVariables.Click += new System.EventHandler(this.menuToolsVariables_Click);
			// 
			// menuToolsGoals
			// 
			this.menuToolsGoals.Index = 1;
			this.menuToolsGoals.Text = "&Goals...";
			this.menuToolsGoals.Click += new System.EventHandler(this.menuToolsGoals_Click);
			// 
			// menuToolsMissionProperties
			// 
			this.menuToolsMissionProperties.Index = 2;
			this.menuToolsMissionProperties.Text = "&Mission Properties...";
			this.menuToolsMissionProperties.Click += new System.EventHandler(this.menuToolsMissionProperties_Click);
			// 
			// menuItemSeparator
			// 
			this.menuItemSeparator.Index = 3;
			this.menuItemSeparator.Text = "-";
			// 
			// menuItemCutawayViewPanel
			//
			this.menuItemCutawayViewPanel.Index = 4;
			this.menuItemCutawayViewPanel.Text = "&Cutaway ViewPanel";
			this.menuItemCutawayViewPanel.Click += new System.EventHandler(this.menuItemCutawayViewPanel_Click);
			// 
			// menuPalettes
			// 
			this.menuPalettes.Index = 2;
			this.menuPalettes.MergeOrder = 100;
			this.menuPalettes.Text = "&Palettes";
			// 
			// menuWindows
			// 
			this.menuWindows.Index = 3;
			this.menuWindows.MdiList = true;
			this.menuWindows.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuCascade,
																						this.menuTileHorizontally,
																						this.menuTileVertically});
			this.menuWindows.MergeOrder = 200;
			this.menuWindows.Text = "&Windows";
			// 
			// menuCascade
			// 
			this.menuCascade.Index = 0;
			this.menuCascade.Text = "Cascade";
			this.menuCascade.Click += new System.EventHandler(this.menuCascade_Click);
			// 
			// menuTileHorizontally
			// 
			this.menuTileHorizontally.Index = 1;
			this.menuTileHorizontally.Text = "Tile Horizontally";
			this.menuTileHorizontally.Click += new System.EventHandler(this.menuTileHorizontally_Click);
			// 
			// menuTileVertically
			// 
			this.menuTileVertically.Index = 2;
			this.menuTileVertically.Text = "Tile Vertically";
			this.menuTileVertically.Click += new System.EventHandler(this.menuTileVertically_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.Index = 4;
			this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuHelpHelp,
																					  this.menuHelpQuickTips,
																					  this.menuItemToolTip,
																					  this.menuItemHelpSeparator,
																					  this.menuItemAboutSLED});
			this.menuHelp.MergeOrder = 300;
			this.menuHelp.Text = "&Help";
			// 
			// menuHelpHelp
			// 
			this.menuHelpHelp.Index = 0;
			this.menuHelpHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.menuHelpHelp.Text = "&Help...";
			this.menuHelpHelp.Click += new System.EventHandler(this.menuHelpHelp_Click);
			// 
			// menuHelpQuickTips
			// 
			this.menuHelpQuickTips.Index = 1;
			this.menuHelpQuickTips.Text = "&Quick Tips";
			this.menuHelpQuickTips.Click += new System.EventHandler(this.menuHelpQuickTips_Click);
			// 
			// menuItemToolTip
			// 
			this.menuItemToolTip.Index = 2;
			this.menuItemToolTip.Text = "Tool Tips On";
			this.menuItemToolTip.Click += new System.EventHandler(this.menuItemToolTip_Click);
			// 
			// menuItemAboutSLED
			// 
			this.menuItemAboutSLED.Index = 4;
			this.menuItemAboutSLED.Text = "&About SLED";
			this.menuItemAboutSLED.Click += new System.EventHandler(this.menuItemAboutSLED_Click);
			// 
			// menuItemHelpSeparator
			// 
			this.menuItemHelpSeparator.Index = 3;
			this.menuItemHelpSeparator.Text = "-";
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(992, 653);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "MainForm";
			this.Text = "GartaRa SLED";
			System.Windows.Forms.Application.Idle += new System.EventHandler(this.MainForm_Idle);

		}
		#endregion

		/// <summary>
		/// Mission filename loaded on startup
		/// </summary>
		public string InitialFilename
		{
			get
			{
				return m_sInitialFilename;
			}
			set
			{
				m_sInitialFilename = value;
			}
		}

		/// <summary>
		/// touch all files
		/// </summary>
		public bool Touch
		{
			get
			{
				return m_bTouch;
			}
			set
			{
				m_bTouch = value;
			}
		}

		/// <summary>
		/// Called after MainForm has been created, but before its displayed.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
            try
            {
                // creating palette manager
                PaletteManager = new PaletteManager(this, menuPalettes);

                // tool panes
                PaletteManager.AddPalette(new EnvironmentToolbox(), "Tools", GartaRa.Tools.SLED.PaletteManager.DockState.Floating);

                // create tree control for missionobjecttypes
                m_kMissionObjectList = new ObjectList();
                m_kMissionObjectTypeTree = new ObjectTypeTree();
                m_kLogicErrorDlg = new LogicErrorDlg();
                m_kPageNavigator = new PageNavigator();
                WindowContent w1 = PaletteManager.AddPalette(m_kMissionObjectList, "Mission Objects");
                PaletteManager.AddPalette(new PlacementEditorSettings(), "Placement Settings", w1);
                PaletteManager.AddPalette(m_kMissionObjectTypeTree, "Object Types", w1.ParentZone);
                WindowContent w2 = PaletteManager.AddPalette(m_kPageNavigator, "Pages", w1.ParentZone);
                PaletteManager.AddPalette(new FilteringOptionsDlg(), "Filtering Options", w2);
                PaletteManager.AddPalette(m_kLogicErrorDlg, "Debug Task List", GartaRa.Tools.SLED.PaletteManager.DockState.Floating);

                // create tabs on a zone in the bottom right
                m_kGroupsDlg = new GroupsDlg();
                m_kTargetGroupsDlg = new TargetGroupsDlg();
                m_PropertyEditor = new GartaRa.Common.Controls.PropertyEditor();
                m_PropertyEditor.ObjectChanged += new System.EventHandler(this.PropertyEditorChanged);
                WindowContent w3 = PaletteManager.AddPalette(m_PropertyEditor, "Properties", GartaRa.Tools.SLED.PaletteManager.DockState.Right);
                WindowContent w4 = PaletteManager.AddPalette(m_kGroupsDlg, "Groups", w3.ParentZone);
                PaletteManager.AddPalette(m_kTargetGroupsDlg, "Target Groups", w4);
                PaletteManager.AddPalette(new HabitatPallete(), "Habitat Palette", w4);
                PaletteManager.AddPalette(new HabitatShadowPallete(), "Shadow Generator", w4);
                PaletteManager.AddPalette(new HabitatLayerManager(), "Habitat Layer Manager", w4);
                PaletteManager.AddPalette(new AirfieldsDlg(), "Airfields", w4);
                PaletteManager.AddPalette(new HabitatBrushes(), "Brushes", w4);
                PaletteManager.AddPalette(new TerrainLightingPallete(), "Terrain Lighting", GartaRa.Tools.SLED.PaletteManager.DockState.Bottom);

                // mission logic dialogs

                ActionSetDlg = new ActionSetDlg();
                GateDlg = new GateDlg();
                TimeDelayDlg = new TimeDelayDlg();
                BlockingConditionalDlg = new BlockingConditionalDlg();
                BranchingConditionalDlg = new BranchingConditionalDlg();
                SequenceStartDlg = new SequenceStartDlg();
                VariablesDlg = new VariablesDlg();
                GoalsDlg = new GoalsDlg();
                MissionPropertiesDlg = new MissionPropertiesDlg();

                // load the initial mission, if any
                if (InitialFilename == null || LoadDocument(InitialFilename) == false)
                {
                    foreach (string kPalette in ms_kEVXOnlyPalletes)
                    {
                        PaletteManager.SetPaletteVisibility(kPalette, false);
                    }
                }
                // Must follow the load, because with no active document it returns without
                // restoring anything.
                RestoreWindowConfigForCurrentView();

                // Called after the palettes and dialogs exist, so Load handlers can use them.
                base.OnLoad(e);

            }
            finally
            {
                //hide the splash screen
                HideSplash();
            }

			// Touch mode rewrites the initial file in place and closes the app. It expects that
			// file to have loaded, since otherwise there is no active view. DestroyDocument skips
			// the save prompt in this mode.
			if( m_bTouch == true )
			{
				ActiveSLEDView.Document.Serialize( ActiveSLEDView.Document.Filename );
				// Deferred until the form has finished showing: Mono fails on a form closed
				// from inside its own Load.
				BeginInvoke( new MethodInvoker( Shutdown ) );
			}
		}

		#region Document methods

		/// <summary>
		/// Create a new document and attach it to this app
		/// </summary>
		/// <returns>the document</returns>
		private SLEDDoc CreateDocument()
		{
			SLEDDoc kDoc = new SLEDDoc();
			// DestroyDocument decrements this count for each document it closes.
			m_iDocumentCount++;
			return kDoc;
		}

		/// <summary>
		/// Update the titlebar
		/// </summary>
		private void UpdateApplicationTitlebar()
		{
			// A document opened from a template shows no filename until it is saved under its own
			// name.
			if (ActiveSLEDDoc != null && ActiveSLEDDoc.Filename.Length > 0 && !Settings.OpenFromTemplate)
			{
				Text = ActiveSLEDDoc.Filename + " - GartaRa SLED";
			}
			else
			{
				Text = "GartaRa SLED";
			}
		}

		/// <summary>
		/// Creates the placement and logic views and connects them to the doc
		/// </summary>
		/// <param name="kDoc">the document</param>
		private void AttachUIToDocument(SLEDDoc kDoc)
		{
			// Read before the new views are shown, because a shown view becomes the active child.
			// A missing or minimized active child falls back to maximized.
			FormWindowState winState = FormWindowState.Maximized;
			if( ActiveMdiChild != null && ActiveMdiChild.WindowState != FormWindowState.Minimized )
			{
				winState = ActiveMdiChild.WindowState;
			}

			// Enabled before the views are shown: Mono merges a copy of the menu when a child
			// activates, so items enabled afterwards stay greyed until the next activation.
			menuFileSave.Enabled = menuFileSaveAs.Enabled = menuFileClose.Enabled = true;

			// create placement view
			m_kPlacementView = new PlacementView(this);
			m_kPlacementView.Document = kDoc;
			m_kPlacementView.Show();

			// create logic view only for sp missions
			if (kDoc.IsEnvironmentFile == false)
			{
				// Environment files get only a placement view, and m_kLogicView is not reset for
				// them.
				m_kLogicView = new LogicView(this);
				m_kLogicView.Document = kDoc;
                m_kLogicView.Show();
				m_kLogicView.WindowState = winState;
			}

			// replace the palette manager doc with the new one
			PaletteManager.Document = kDoc;

			UpdateApplicationTitlebar();
		}

		/// <summary>
		/// gets the single PlacementView
		/// </summary>
		public PlacementView PlacementView
		{
			get
			{
				return m_kPlacementView;
			}
		}

		/// <summary>
		/// gets the single logic view
		/// </summary>
		public LogicView LogicView
		{
			get
			{
				return m_kLogicView;
			}
		}

		/// <summary>
		/// Destroy the document and detach it from this app
		/// </summary>
		/// <param name="kDoc">document to destroy</param>
		/// <returns>true if document destroyed</returns>
		private bool DestroyDocument(SLEDDoc kDoc)
		{
			bool bDocDestroyed = true;

			if( kDoc != null )
			{
				// make sure the document was saved before closing
				if ( !theForm.Touch )
				{
					// The prompt names the active document's file, so callers are expected to pass
					// ActiveSLEDDoc. In touch mode there is no prompt and nothing is saved here.
					DialogResult drSaveChangesDialog = MessageBox.Show( "Do you wish to save " + ActiveSLEDDoc.Filename + "?",
																				"Save",
																				MessageBoxButtons.YesNoCancel );

					if ( drSaveChangesDialog == DialogResult.Yes )
					{
						SaveDocument();
						if ( !m_bLastSaveSucceeded )
						{
							return bDocDestroyed = false;
						}
					}
					else if ( drSaveChangesDialog == DialogResult.Cancel )
					{
						// Cancel leaves the document open with its menus usable, and the false
						// result makes callers such as OnClosing and menuFileNew stop.
						menuFileSave.Enabled = true;
						menuFileSaveAs.Enabled = true;
						menuFileClose.Enabled = true;
						return bDocDestroyed = false;
					}
				}

				// delete all the current documents sld files
				if ( !Settings.AdvancedMode || kDoc.Filename.EndsWith( ".tld" ) )
				{
					kDoc.RemoveSLDFiles();
				}
				else if ( Settings.AdvancedMode && kDoc.Filename.EndsWith( ".sld" ) )
				{
					kDoc.RemovePartialSLDFiles();
				}

				m_kLogicErrorDlg.ClearErrorList();
				// Pages are reached through the active view, so this must run before the views
				// onto the document are closed below.
				ActiveSLEDView.Document.Logic.Pages.Clear();
				m_kPageNavigator.ClearPages();
				m_PropertyEditor.SelectedObject = null;

				m_iDocumentCount--;

				kDoc.World.Cleanup();
				// sockCleanup
				GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance.Cleanup();

				// The closing view's layout is kept now, before the next document's palettes
				// change it; the next view then has nothing to save under this name.
				if( m_sLastActivatedChildName != string.Empty )
				{
					PaletteManager.SaveWindowConfiguration( m_sLastActivatedChildName );
					m_sLastActivatedChildName = string.Empty;
				}

				// Scan for opened views into the doc we are destroying
				foreach (Form f in MdiChildren)
				{
					if (f is SLEDView)
					{
						SLEDView view = (SLEDView)f;
						// If we find a view onto the doc we are destroying call close on the form,
						// which will result in everything being destroyed that is attached to the view
						if (view.Document == kDoc)
						{
							// Every MDI view onto kDoc is closed, detached and disposed, not only
							// the active one.
							view.AllowClose = true;
							f.Close();
							f.MdiParent = null;
							f.Dispose();
						}
					}
				}
				
			}

			// Cleared even when kDoc is null; in that case nothing else is done and the method
			// returns true.
			PaletteManager.Document = null;

			return bDocDestroyed;
		}

		/// <summary>
		/// Open a document specified by filename
		/// </summary>
		/// <param name="sFilename">the filename to open</param>
		/// <returns>true if successful</returns>
		private bool LoadDocument( string sFilename )
		{
			bool bSuccess = false;

			// Only the extension is lowercased: folders and names keep their case, which a
			// case-sensitive file system needs.
			string sFilenameLowercase = Path.ChangeExtension( sFilename, Path.GetExtension( sFilename ).ToLower() );

			if ( Settings.AdvancedMode )
			{
				// Extensions are checked on the lowercased name without the dot. Advanced mode
				// opens only .mix and .evx files, and plain mode only .sld and .tld files.
				if ( sFilenameLowercase.EndsWith( "mix" ) == false && sFilenameLowercase.EndsWith( "evx" ) == false )
				{
					MessageBox.Show( "Could not load file " + sFilename + Environment.NewLine
										+ "SLED can only open .mix and .evx files",
										"Unable to open file" );
					return bSuccess;
				}
			}
			else
			{
				if ( sFilenameLowercase.EndsWith( "sld" ) == false && sFilenameLowercase.EndsWith( "tld" ) == false )
				{
					MessageBox.Show( "Could not load file " + sFilename + Environment.NewLine
										+ "SLED can only open .sld or .tld files",
										"Unable to open file" );
					return bSuccess;
				}
			}

			SLEDDoc kDoc;

			try
			{
				// Show splash window...
                ShowSplash();

				// Load the file from disk and parse into the document object
				kDoc = CreateDocument();
				// The document keeps the lowercased extension, and later extension checks rely on that.
				kDoc.Filename = sFilenameLowercase;

				bool bEnvironmentOnly = false;

				// .sld, .tld and .mix files are parsed from disk. .evx files are not parsed; they
				// are only set as the world's environment file.
				if ( ( sFilenameLowercase.EndsWith( "sld" ) == true || sFilenameLowercase.EndsWith( "tld" ) == true ) || ( sFilenameLowercase.EndsWith( "mix" ) == true ) )
				{
					kDoc.Unserialize( sFilenameLowercase );
				}
				else if ( sFilenameLowercase.EndsWith( "evx" ) == true )
				{
					bEnvironmentOnly = true;
					kDoc.World.EnvironmentFilename = sFilenameLowercase;
				}

				// These names must match the titles given to AddPalette in OnLoad. MIX-only
				// palettes show for every file except .evx, and EVX-only palettes show only for
				// .evx.
				foreach (string kPalette in ms_kMIXOnlyPalletes)
				{
					PaletteManager.SetPaletteVisibility(kPalette, !bEnvironmentOnly);
				}

				foreach (string kPalette in ms_kEVXOnlyPalletes)
				{
					PaletteManager.SetPaletteVisibility(kPalette, bEnvironmentOnly);
				}

				// View the document with a placement view and a logic view
				AttachUIToDocument(kDoc);

				MissionPropertiesDlg.EditObject = kDoc;

				// Success!
				bSuccess = true;
			}
			catch( XmlException )
			{
				// Only XML parse errors are caught here. Any other exception reaches the caller
				// after the finally block has hidden the splash and activated the form.
				MessageBox.Show( "Could not open file " + sFilename, "Unable to open file" );
			}
			finally
			{
				// hide splash window
				HideSplash();

				// set focus to main app
				Activate();
			}
			
			// False for a rejected extension or an XML parse failure.
			return bSuccess;
		}

		/// <summary>
		/// Saves the document
		/// </summary>
		private void SaveDocument()
		{
			m_bLastSaveSucceeded = false;
			if( ActiveSLEDView != null )
			{
				// Cleared first so the list holds only errors from this validation.
				ActiveSLEDView.Document.Logic.ErrorList.Clear();
				// Validation runs before any file is written. On failure nothing is saved, the
				// errors go to the Debug Task List palette, and that palette is made visible.
				if( ActiveSLEDView.Document.Logic.Validate() == false )
				{
					m_kLogicErrorDlg.SetErrorList( ActiveSLEDView.Document.Logic.ErrorList );
					ActiveSLEDView.Document.Logic.ErrorList.ShowSavingReport();
					PaletteManager.SetPaletteVisibility( "Debug Task List", true );
					return;
				}

				// A document with an empty filename, or one opened from a template, has no file of
				// its own yet, so the user must pick one before anything is written.
				if ( ActiveSLEDView.Document.Filename == "" || Settings.OpenFromTemplate )
				{
					SaveFileDialog saveFileDlg = new SaveFileDialog();
					// TeslaDir is joined directly to "Custom", so it must end with a separator.
					saveFileDlg.InitialDirectory = App.TeslaDir + "Custom";

					if ( Settings.AdvancedMode )
						saveFileDlg.Filter = "Scenario Files (*.mix)|*.mix";
					else
						saveFileDlg.Filter = "Scenario Files (*.sld)|*.sld";

					saveFileDlg.ShowDialog(this);

					if( saveFileDlg.FileName != null && saveFileDlg.FileName.Length > 0 )
					{
						Cursor.Current = Cursors.WaitCursor;
						if ( ActiveSLEDView.Document.Serialize( saveFileDlg.FileName ) == true )
						{
							// OpenFromTemplate is cleared only when the write succeeds. After a
							// failed write, the next save still asks for a name and the title
							// still shows no filename.
							Settings.OpenFromTemplate = false;
							m_bLastSaveSucceeded = true;
						}
						
						// The filename is taken from the dialog whether or not the write
						// succeeded.
						ActiveSLEDView.Document.Filename = saveFileDlg.FileName;

						Cursor.Current = Cursors.Default;
					}
					
					UpdateApplicationTitlebar();
				}
				else
				{
					// Repeats until a write succeeds or the user cancels. Each pass that gets a
					// name from the dialog makes it the document's filename, so the next loop test
					// writes to that name. An empty name leaves the old one, which is tried again.
					while ( ActiveSLEDView.Document.Serialize( ActiveSLEDView.Document.Filename ) == false )
					{
						SaveFileDialog saveFileDlg = new SaveFileDialog();
						saveFileDlg.InitialDirectory = App.TeslaDir + "Custom";
						saveFileDlg.Title = "Save As...";

						if ( Settings.AdvancedMode )
							saveFileDlg.Filter = "Scenario Files (*.mix)|*.mix";
						else
							saveFileDlg.Filter = "Scenario Files (*.sld)|*.sld";

						DialogResult dr = saveFileDlg.ShowDialog(this);
						if( dr == DialogResult.Cancel )
						{
							return;
						}

						if( saveFileDlg.FileName != null && saveFileDlg.FileName.Length > 0 )
						{
							Cursor.Current = Cursors.WaitCursor;
							ActiveSLEDView.Document.Serialize( saveFileDlg.FileName );
							ActiveSLEDView.Document.Filename = saveFileDlg.FileName;

							Cursor.Current = Cursors.Default;
						}

						UpdateApplicationTitlebar();
					}
					m_bLastSaveSucceeded = true;
				}
			}
		}

		#endregion

		/// <summary>
		/// Called before the app shuts down.
		/// </summary>
		/// <param name="e">The event object</param>
		protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
		{
			// do shutdown cleanup here
			if( DestroyDocument( ActiveSLEDDoc ) == false )
			{
				// A cancelled save prompt cancels the close. The base Closing event is raised only
				// when the document was destroyed.
				e.Cancel = true;
			}
			else
			{
				// Window layouts are saved before the game client shuts down.
				Cursor.Current = Cursors.WaitCursor;

				// save palette and mission window positions
				this.PaletteManager.SaveWindowConfiguration( m_sLastActivatedChildName );

				// shut down sockets, file transfers, and file watcher
				App.GameClient.Shutdown();

				// Destroy the waching cursor
				Cursor.Current = Cursors.Default;

				// notify the base class to continue with the shutdown process
				base.OnClosing (e);
			}
		}

		/// <summary>
		/// Shutdown the application
		/// </summary>
		private void Shutdown()
		{
			// close!		
			Close();
		}

		#region Menu event handlers

		/// <summary>
		/// Create a new document
		/// </summary>
		private void menuFileNew_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			// Nothing new is created if the user cancels the save prompt for the current document.
			if( DestroyDocument( ActiveSLEDDoc ) )
			{
				if ( Settings.AdvancedMode == false )
				{
					OpenFileDialog openFileDialog = new OpenFileDialog();
					openFileDialog.Title = "Choose a Template...";
					openFileDialog.InitialDirectory = App.TeslaDir + "Custom/Templates";
					openFileDialog.Filter = "Scenario Template Files (*.tld)|*.tld";

					openFileDialog.ShowDialog(this);

					if( openFileDialog.FileName != null && openFileDialog.FileName.Length > 0 )
					{
						// Set before loading so the title shows no filename and the first save
						// asks for a new name, which leaves the template file untouched.
						Settings.OpenFromTemplate = true;
						if ( LoadDocument( openFileDialog.FileName ) )
						{
							ActiveSLEDDoc.RemoveSLDFiles();
							menuFileSave.Enabled = true;
							menuFileSaveAs.Enabled = true;
							menuFileClose.Enabled = true;
						}
					}
				}
				else
				{
					// Advanced mode starts from an empty document instead of a template.
					SLEDDoc kDoc = CreateDocument();
					// A new document is a mission: its palettes show again after an .evx. Set
					// before the views open, since Mono's merged menu copies the palette items.
					foreach (string kPalette in ms_kMIXOnlyPalletes)
					{
						PaletteManager.SetPaletteVisibility(kPalette, true);
					}
					foreach (string kPalette in ms_kEVXOnlyPalletes)
					{
						PaletteManager.SetPaletteVisibility(kPalette, false);
					}
					AttachUIToDocument( kDoc );
					menuFileSave.Enabled = true;
					menuFileSaveAs.Enabled = true;
					menuFileClose.Enabled = true;
				}
			}
			Cursor.Current = Cursors.Default;
		}
		
		/// <summary>
		/// Import a new document
		/// </summary>
		private void menuFileOpen_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDlg = new OpenFileDialog();

			if ( Settings.AdvancedMode == false )
				openFileDlg.InitialDirectory = App.TeslaDir + "Custom";

			if ( Settings.AdvancedMode )
				openFileDlg.Filter = "Scenario Files (*.mix)|*.mix|Environment Files (*.evx)|*.evx";
			else
				openFileDlg.Filter = "Scenario Files (*.sld)|*.sld";

			openFileDlg.ShowDialog(this);

			if( openFileDlg.FileName != null && openFileDlg.FileName.Length > 0 )
			{
				Cursor.Current = Cursors.WaitCursor;

				// close existing... and open a new one
				if( DestroyDocument( ActiveSLEDDoc ) )
				{
					System.IO.FileInfo fileInfo = new System.IO.FileInfo( openFileDlg.FileName );
					string foldername = fileInfo.DirectoryName;
					if( LoadDocument( openFileDlg.FileName ) )
					{
						if ( Settings.AdvancedMode == false )
						{
							// In plain mode the opened document's SLD files are removed right
							// after loading, as is done for templates in menuFileNew.
							ActiveSLEDDoc.RemoveSLDFiles();
						}
					}
				}

				Cursor.Current = Cursors.Default;
			}
			menuFileSave.Enabled = true;
			menuFileSaveAs.Enabled = true;
			menuFileClose.Enabled = true;
		}

		/// <summary>
		/// Save the current document
		/// </summary>
		private void menuFileSave_Click(object sender, System.EventArgs e)
		{
			SaveDocument();
		}

		/// <summary>
		/// Save current document to a different file
		/// </summary>
		private void menuFileSaveAs_Click(object sender, System.EventArgs e)
		{
			if( ActiveSLEDView != null )
			{
				SaveFileDialog saveFileDlg = new SaveFileDialog();
				if ( Settings.AdvancedMode )
				{
					// Environment files may only be saved as .mix.
					if ( !ActiveSLEDView.Document.IsEnvironmentFile )
						saveFileDlg.Filter = "Scenario Files (*.mix)|*.mix|" +
											"User Created Scenario Files(*.sld)|*.sld|" +
											"Template Scenario Files(*.tld)|*.tld";
					else
						saveFileDlg.Filter = "Scenario Files (*.mix)|*.mix;";
				}
				else
				{
					saveFileDlg.InitialDirectory = App.TeslaDir + "Custom";
					saveFileDlg.Filter = "Scenario Files (*.sld)|*.sld";
				}

				saveFileDlg.ShowDialog(this);

				bool bFoundConvertToMix = false;
				if( saveFileDlg.FileName != null && saveFileDlg.FileName.Length > 0 )
				{
					Cursor.Current = Cursors.WaitCursor;
					// Set before SaveDocument so the save writes to the chosen name rather than
					// the old one; a conversion below puts the .mix name back.
					string sMixFilename = ActiveSLEDView.Document.Filename;
					ActiveSLEDView.Document.Filename = saveFileDlg.FileName;
					if ( Settings.AdvancedMode )
					{
						// In advanced mode, a .sld or .tld name goes through
						// SerializeConvertToSLD, which skips validation and the title update. This
						// check is case sensitive.
						if ( saveFileDlg.FileName.EndsWith( ".sld" ) || saveFileDlg.FileName.EndsWith( ".tld" ) )
						{
							bFoundConvertToMix = true;
							ActiveSLEDView.Document.SerializeConvertToSLD( saveFileDlg.FileName );
							ActiveSLEDView.Document.Filename = sMixFilename;
						}
						else
							SaveDocument();
					}
					else
						SaveDocument();
					Cursor.Current = Cursors.Default;
				}
				if ( !bFoundConvertToMix )
					UpdateApplicationTitlebar();
			}
		}

		/// <summary>
		/// Close the current document
		/// </summary>
		private void menuFileClose_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			if( DestroyDocument( ActiveSLEDDoc ) )
			{
				UpdateApplicationTitlebar();
				menuFileSave.Enabled = false;
				menuFileSaveAs.Enabled = false;
				menuFileClose.Enabled = false;
			}
			Cursor.Current = Cursors.Default;
		}

		private void menuFileExit_Click(object sender, System.EventArgs e)
		{
			Shutdown();
		}

		private void menuCascade_Click(object sender, System.EventArgs e)
		{
			LayoutMdi( MdiLayout.Cascade );
		}

		private void menuTileHorizontally_Click(object sender, System.EventArgs e)
		{
			LayoutMdi( MdiLayout.TileHorizontal );
		}

		private void menuTileVertically_Click(object sender, System.EventArgs e)
		{
			LayoutMdi( MdiLayout.TileVertical );
		}

		private void menuHelpQuickTips_Click(object sender, System.EventArgs e)
		{
			m_kHelpDlg.Show();
			m_kHelpDlg.BringToFront();
		}

		/// <summary>
		/// Called when a new child window is selected...
		/// Switch docking configs, gather/fire SLEDView events for palette manager if needed
		/// </summary>
		private void MainForm_MdiChildActivate(object sender, System.EventArgs e)
		{
			// only save...if there was an active child
			if( ActiveMdiChild != null )
			{
				m_kLayoutView = ActiveMdiChild;
				// save palette config for current view that will be done acting on...
				if( m_sLastActivatedChildName != string.Empty )
				{
					// The layout of the view being left is stored under its name before the new
					// view's layout is restored. The name is empty before any view has been
					// activated and after DestroyDocument has already stored the closed view's layout.
					PaletteManager.SaveWindowConfiguration( m_sLastActivatedChildName );
				}

				// restore palette configuration for this kind of view
				RestoreWindowConfigForCurrentView();
			}
		}

		/// <summary>
		/// Under Mono, switching views from the Windows menu or by a click raises no
		/// MdiChildActivate, while moving palettes raises it again, so the layout follows the
		/// active view whenever the application falls idle.
		/// </summary>
		private void MainForm_Idle(object sender, System.EventArgs e)
		{
			if( ActiveMdiChild != m_kLayoutView )
			{
				MainForm_MdiChildActivate( sender, e );
			}
		}

		/// <summary>
		/// Sets up the docking panel for a new window
		/// </summary>
		private void RestoreWindowConfigForCurrentView()
		{
			// All environment files share one layout stored under "EnvironmentEditor". Other
			// documents use the view's type name, so placement and logic views keep separate
			// layouts.
			if ( ActiveSLEDDoc == null )
				return;
			else if ( ActiveSLEDDoc.Filename.EndsWith( "evx" ) )
				m_sLastActivatedChildName = "EnvironmentEditor";  // this must match any "EditorName" attribute in files feeding this app config 
			else
				m_sLastActivatedChildName = ActiveMdiChild.GetType().FullName;

			// retore the SLED preview docking configuration
			PaletteManager.RestoreWindowConfiguration( m_sLastActivatedChildName );
		}

		private void menuToolsVariables_Click(object sender, System.EventArgs e)
		{
			VariablesDlg.ShowDialog( this ); 
		}

		private void menuToolsGoals_Click(object sender, System.EventArgs e)
		{
			if( ActiveSLEDDoc != null )
			{
				// Goals need an open document, while the variables dialog opens with or without
				// one.
				GoalsDlg.ShowDialog( this );
			}
		}

		private void menuToolsMissionProperties_Click(object sender, System.EventArgs e)
		{
			MissionPropertiesDlg.EditObject = ActiveSLEDDoc;
			
			// EditObject is null when no document is open, in which case the dialog is not shown.
			if( MissionPropertiesDlg.EditObject != null )
			{
				MissionPropertiesDlg.ShowDialog( this );
			}
		}

        public static void RefreshActiveView()
        {
            // Expects an active MDI child when any property changes.
            theForm.ActiveMdiChild.Refresh();
        }

		private void menuItemCutawayViewPanel_Click(object sender, System.EventArgs e)
		{
			if (ActiveSLEDDoc != null)
			{
				CutawayEditDlg kCutawayDlg = new CutawayEditDlg();
				kCutawayDlg.ShowDialog();
			}
		}

		private void menuItemToolTip_Click(object sender, System.EventArgs e)
		{
			menuItemToolTip.Checked = !menuItemToolTip.Checked;
			// Mono shows a copy of the item while a view's menu is merged in; it follows too.
			((MenuItem)sender).Checked = menuItemToolTip.Checked;
			// Stored so the constructor restores this setting at the next start.
			GartaRa.Common.Collections.Preferences.Store( "ToolTipsOn", menuItemToolTip.Checked );
		}

		private void menuHelpHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, App.TeslaDir + "SledHelp.chm");
		}

		private void menuItemAboutSLED_Click(object sender, System.EventArgs e)
		{
			AboutDlg kAbout = new AboutDlg();
			if (DialogResult.OK == kAbout.ShowDialog())
			{
				return;
			}
		}

		#endregion

	}
}
