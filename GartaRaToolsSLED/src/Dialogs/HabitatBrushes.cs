/*
 * A tool window that keeps three brush lists (habitat, height and vegetation) on tabs, edits their
 * brushes through HabitatBrushEditDialog, and passes the selected brush of each list to the shared
 * EnvironmentToolbox instance. The constructor loads the lists from the preferences store, and
 * Serialize rewrites them in full after every add, edit or delete. When the palette manager
 * reports a new document, the Document setter calls CreateRemote on every brush, sizes the
 * strength slider to the terrain's vertical size and reloads the vegetation layer list. On the
 * height tab, the mode box, slider and text box keep one strength value in sync across all height
 * brushes. Two flags stop their change events from feeding back into each other.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using GartaRa.Common.Utils;
using GartaRa.Common.Controls;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// All three list views draw from the one LargeImageList, so every image a brush adds takes a
	/// slot in a list shared by all three tabs.
	/// </summary>
	public class HabitatBrushes : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView		BrushView;
		private System.Windows.Forms.ContextMenu	BrushContextMenu;
		private System.Windows.Forms.MenuItem		ContextAddBrush;
		private System.Windows.Forms.MenuItem		ContextDeleteBrush;
		private System.Windows.Forms.ImageList		LargeImageList;
		private System.Windows.Forms.TabControl		BrushTabControl;
		private System.Windows.Forms.ListView		HeightBrushView;
		private System.Windows.Forms.TabPage		HabitatPage;
		private System.Windows.Forms.TabPage		HeightBrushTab;
		/// <summary>
		/// True while any of the three SelectedIndexChanged handlers is running.
		/// </summary>
		private bool								m_bInSelection = false;
		/// <summary>
		/// The habitat item that was selected last. MouseUp reselects it after a click on empty
		/// space. Delete does not clear it, which is why MouseUp checks Contains before reusing it.
		/// </summary>
		private HabitatBrushListItem				m_kLastSelectedBrush = null;
		private HabitatBrushListItem				m_kLastSelectedHeightBrush = null;
		private System.Windows.Forms.ContextMenu	HeightBrushContextMenu;
		private System.Windows.Forms.MenuItem		ContextAddHeightBrush;
		private System.Windows.Forms.MenuItem		ContextDeleteHeightBrush;
		private System.Windows.Forms.Panel			panel1;
		private System.Windows.Forms.Label			label1;
		private System.Windows.Forms.Label			label3;
		private System.Windows.Forms.ComboBox		ApplyModeCB;
		private System.Windows.Forms.Label			MinHeightLabel;
		private System.Windows.Forms.Label			MaxHeightLabel;
		/// <summary>
		/// True while StrengthTrack_Scroll or StrengthTB_TextChanged is writing to the other
		/// control.
		/// </summary>
		private bool								m_bBlockChangeEvent = false;
		private System.Windows.Forms.TextBox		StrengthTB;
		private System.Windows.Forms.Label			label4;
		private System.Windows.Forms.TrackBar		StrengthTrack;
		private System.Windows.Forms.TabPage		VegetationTab;
		private System.Windows.Forms.Panel			panel2;
		private System.Windows.Forms.NumericUpDown	VegetationDensity;
		private System.Windows.Forms.Label			label2;
		private System.Windows.Forms.ListView		VegetationBrushView;
		private System.Windows.Forms.ContextMenu	VegetationBrushContextMenu;
		private System.Windows.Forms.MenuItem		ContextAddVegetationBrush;
		private System.Windows.Forms.MenuItem		ContextDeleteVegetationBrush;
		private HabitatBrushListItem				m_kLastSelectedVegetationBrush = null;
		/// <summary>
		/// Null until the first DocumentChanged. Assign it only through the Document property,
		/// which also refreshes the brushes, the slider range and the layer list.
		/// </summary>
		private SLEDDoc								m_kDocument;
		private System.Windows.Forms.Label			label5;
		private System.Windows.Forms.Label			label6;
		private System.Windows.Forms.Button			ButtonEditLayers;
		private System.Windows.Forms.ComboBox		LayerSelectionBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HabitatBrushes()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Each later document switch from the palette manager goes through the Document
			// setter.
			MainForm.theForm.PaletteManager.DocumentChanged +=
				new PaletteManager.DocumentChangedHandler(OnDocumentChanged);

			// The "Single" entry carries no brush and must stay at index 0 of the vegetation list.
			// Every loop over that list skips index 0, so this entry is added before Unserialize
			// appends the stored brushes behind it.
			HabitatBrushListItem kSingle = new HabitatBrushListItem(null);
			kSingle.ImageIndex = 0;
			kSingle.Text = "Single";
			VegetationBrushView.Items.Add(kSingle);

			// Matches the designer's default Spacing of 40 so the toolbox and the spin box agree
			// before the user touches it.
			EnvironmentToolbox.Instance.VegetationDensity = 40.0f;

			Unserialize();
			// Selecting item 0 raises SelectedIndexChanged, which puts that brush into the
			// toolbox. With an empty list, the toolbox selection stays as it was.
			if (BrushView.Items.Count > 0)
			{
				BrushView.Items[0].Selected = true;
			}
			if (HeightBrushView.Items.Count > 0)
			{
				HeightBrushView.Items[0].Selected = true;
			}
			// This list always holds at least "Single", so its check passes. Selecting it hands
			// the toolbox a null vegetation brush at startup.
			if (VegetationBrushView.Items.Count > 0)
			{
				VegetationBrushView.Items[0].Selected = true;
			}
			// Relative is picked before any document exists, and its handler guards against a null
			// document.
			ApplyModeCB.SelectedIndex = 0;
		} 
		
		/// <summary>
		/// Forwards the palette manager's new document to the Document setter.
		/// </summary>
		void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			Document = e.document;
		}

		public SLEDDoc Document
		{
			get { return m_kDocument; }
			set 
			{ 
				// CreateRemote is called for every brush each time the document changes, including
				// brushes loaded in the constructor. Index 0 of the vegetation list holds no brush
				// and is skipped.
				m_kDocument = value;
				foreach(HabitatBrushListItem kItem in BrushView.Items)
				{
					kItem.Brush.CreateRemote();
				}
				foreach(HabitatBrushListItem kItem in HeightBrushView.Items)
				{
					kItem.Brush.CreateRemote();
				}
				foreach(HabitatBrushListItem kItem in VegetationBrushView.Items)
				{
					if (kItem.Index != 0)
					{
						kItem.Brush.CreateRemote();
					}
				}
				// With no document or no terrain, the slider range, labels and layer list keep
				// their previous state.
				if (Document != null && Document.World.Terrain != null)
				{
					StrengthTrack.Maximum = (int)Document.World.Terrain.VerticalSize;
					MaxHeightLabel.Text = StrengthTrack.Maximum.ToString();
					// Setting the mode to Absolute raises ApplyModeCB_SelectedIndexChanged, which
					// reads the new Maximum, so the maximum has to be set first.
					ApplyModeCB.SelectedIndex = 1;
					// Reloads the layer box for the new terrain. The previous layer selection is
					// not restored here.
					RefreshVegetationLayerList();
				}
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HabitatBrushes));
			this.BrushView = new System.Windows.Forms.ListView();
			this.BrushContextMenu = new System.Windows.Forms.ContextMenu();
			this.ContextAddBrush = new System.Windows.Forms.MenuItem();
			this.ContextDeleteBrush = new System.Windows.Forms.MenuItem();
			this.LargeImageList = new System.Windows.Forms.ImageList(this.components);
			this.BrushTabControl = new System.Windows.Forms.TabControl();
			this.HabitatPage = new System.Windows.Forms.TabPage();
			this.HeightBrushTab = new System.Windows.Forms.TabPage();
			this.HeightBrushView = new System.Windows.Forms.ListView();
			this.HeightBrushContextMenu = new System.Windows.Forms.ContextMenu();
			this.ContextAddHeightBrush = new System.Windows.Forms.MenuItem();
			this.ContextDeleteHeightBrush = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.StrengthTB = new System.Windows.Forms.TextBox();
			this.MaxHeightLabel = new System.Windows.Forms.Label();
			this.MinHeightLabel = new System.Windows.Forms.Label();
			this.ApplyModeCB = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.StrengthTrack = new System.Windows.Forms.TrackBar();
			this.VegetationTab = new System.Windows.Forms.TabPage();
			this.VegetationBrushView = new System.Windows.Forms.ListView();
			this.VegetationBrushContextMenu = new System.Windows.Forms.ContextMenu();
			this.ContextAddVegetationBrush = new System.Windows.Forms.MenuItem();
			this.ContextDeleteVegetationBrush = new System.Windows.Forms.MenuItem();
			this.panel2 = new System.Windows.Forms.Panel();
			this.VegetationDensity = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.LayerSelectionBox = new System.Windows.Forms.ComboBox();
			this.ButtonEditLayers = new System.Windows.Forms.Button();
			this.BrushTabControl.SuspendLayout();
			this.HabitatPage.SuspendLayout();
			this.HeightBrushTab.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.StrengthTrack)).BeginInit();
			this.VegetationTab.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.VegetationDensity)).BeginInit();
			this.SuspendLayout();
			// 
			// BrushView
			// 
			this.BrushView.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.BrushView.ContextMenu = this.BrushContextMenu;
			this.BrushView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BrushView.HideSelection = false;
			this.BrushView.LargeImageList = this.LargeImageList;
			this.BrushView.MultiSelect = false;
			this.BrushView.Name = "BrushView";
			this.BrushView.Size = new System.Drawing.Size(288, 235);
			this.BrushView.TabIndex = 0;
			this.BrushView.ItemActivate += new System.EventHandler(this.BrushView_ItemActivate);
			this.BrushView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BrushView_MouseUp);
			this.BrushView.SelectedIndexChanged += new System.EventHandler(this.BrushView_SelectedIndexChanged);
			// 
			// BrushContextMenu
			// 
			this.BrushContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							  this.ContextAddBrush,
																							  this.ContextDeleteBrush});
			this.BrushContextMenu.Popup += new System.EventHandler(this.BrushContextMenu_Popup);
			// 
			// ContextAddBrush
			// 
			this.ContextAddBrush.Index = 0;
			this.ContextAddBrush.Text = "Add Brush...";
			this.ContextAddBrush.Click += new System.EventHandler(this.ContextAddBrush_Click);
			// 
			// ContextDeleteBrush
			// 
			this.ContextDeleteBrush.Index = 1;
			this.ContextDeleteBrush.Text = "Delete Brush";
			this.ContextDeleteBrush.Click += new System.EventHandler(this.ContextDeleteBrush_Click);
			// 
			// LargeImageList
			// 
			this.LargeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.LargeImageList.ImageSize = new System.Drawing.Size(32, 32);
			this.LargeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("LargeImageList.ImageStream")));
			this.LargeImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// BrushTabControl
			// 
			this.BrushTabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
																						  this.HabitatPage,
																						  this.HeightBrushTab,
																						  this.VegetationTab});
			this.BrushTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BrushTabControl.Name = "BrushTabControl";
			this.BrushTabControl.SelectedIndex = 0;
			this.BrushTabControl.Size = new System.Drawing.Size(296, 261);
			this.BrushTabControl.TabIndex = 1;
			// 
			// HabitatPage
			// 
			this.HabitatPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.BrushView});
			this.HabitatPage.Location = new System.Drawing.Point(4, 22);
			this.HabitatPage.Name = "HabitatPage";
			this.HabitatPage.Size = new System.Drawing.Size(288, 235);
			this.HabitatPage.TabIndex = 0;
			this.HabitatPage.Text = "Habitat Brushes";
			// 
			// HeightBrushTab
			// 
			this.HeightBrushTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.HeightBrushView,
																						 this.panel1});
			this.HeightBrushTab.Location = new System.Drawing.Point(4, 22);
			this.HeightBrushTab.Name = "HeightBrushTab";
			this.HeightBrushTab.Size = new System.Drawing.Size(288, 235);
			this.HeightBrushTab.TabIndex = 1;
			this.HeightBrushTab.Text = "Height Brushes";
			// 
			// HeightBrushView
			// 
			this.HeightBrushView.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.HeightBrushView.ContextMenu = this.HeightBrushContextMenu;
			this.HeightBrushView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.HeightBrushView.HideSelection = false;
			this.HeightBrushView.LargeImageList = this.LargeImageList;
			this.HeightBrushView.MultiSelect = false;
			this.HeightBrushView.Name = "HeightBrushView";
			this.HeightBrushView.Size = new System.Drawing.Size(288, 123);
			this.HeightBrushView.TabIndex = 0;
			this.HeightBrushView.ItemActivate += new System.EventHandler(this.HeightBrushView_ItemActivate);
			this.HeightBrushView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.HeightBrushView_MouseUp);
			this.HeightBrushView.SelectedIndexChanged += new System.EventHandler(this.HeightBrushView_SelectedIndexChanged);
			// 
			// HeightBrushContextMenu
			// 
			this.HeightBrushContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									this.ContextAddHeightBrush,
																									this.ContextDeleteHeightBrush});
			this.HeightBrushContextMenu.Popup += new System.EventHandler(this.HeightBrushContextMenu_Popup);
			// 
			// ContextAddHeightBrush
			// 
			this.ContextAddHeightBrush.Index = 0;
			this.ContextAddHeightBrush.Text = "Add Brush...";
			this.ContextAddHeightBrush.Click += new System.EventHandler(this.ContextAddHeightBrush_Click);
			// 
			// ContextDeleteHeightBrush
			// 
			this.ContextDeleteHeightBrush.Index = 1;
			this.ContextDeleteHeightBrush.Text = "Delete Brush";
			this.ContextDeleteHeightBrush.Click += new System.EventHandler(this.ContextDeleteHeightBrush_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.label4,
																				 this.StrengthTB,
																				 this.MaxHeightLabel,
																				 this.MinHeightLabel,
																				 this.ApplyModeCB,
																				 this.label3,
																				 this.label1,
																				 this.StrengthTrack});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 123);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(288, 112);
			this.panel1.TabIndex = 1;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(184, 80);
			this.label4.Name = "label4";
			this.label4.TabIndex = 8;
			this.label4.Text = "meters";
			// 
			// StrengthTB
			// 
			this.StrengthTB.Location = new System.Drawing.Point(80, 80);
			this.StrengthTB.Name = "StrengthTB";
			this.StrengthTB.TabIndex = 7;
			this.StrengthTB.Text = "0";
			this.StrengthTB.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.StrengthTB.TextChanged += new System.EventHandler(this.StrengthTB_TextChanged);
			// 
			// MaxHeightLabel
			// 
			this.MaxHeightLabel.Location = new System.Drawing.Point(248, 48);
			this.MaxHeightLabel.Name = "MaxHeightLabel";
			this.MaxHeightLabel.Size = new System.Drawing.Size(40, 23);
			this.MaxHeightLabel.TabIndex = 6;
			this.MaxHeightLabel.Text = "10000";
			this.MaxHeightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// MinHeightLabel
			// 
			this.MinHeightLabel.Location = new System.Drawing.Point(48, 48);
			this.MinHeightLabel.Name = "MinHeightLabel";
			this.MinHeightLabel.Size = new System.Drawing.Size(40, 23);
			this.MinHeightLabel.TabIndex = 5;
			this.MinHeightLabel.Text = "0";
			this.MinHeightLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ApplyModeCB
			// 
			this.ApplyModeCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ApplyModeCB.Items.AddRange(new object[] {
															 "Relative",
															 "Absolute",
															 "Level",
															 "Smooth"});
			this.ApplyModeCB.Location = new System.Drawing.Point(80, 8);
			this.ApplyModeCB.Name = "ApplyModeCB";
			this.ApplyModeCB.Size = new System.Drawing.Size(121, 21);
			this.ApplyModeCB.TabIndex = 3;
			this.ApplyModeCB.SelectedIndexChanged += new System.EventHandler(this.ApplyModeCB_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 8);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 23);
			this.label3.TabIndex = 2;
			this.label3.Text = "Apply Mode:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 56);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Strength:";
			// 
			// StrengthTrack
			// 
			this.StrengthTrack.Location = new System.Drawing.Point(88, 48);
			this.StrengthTrack.Name = "StrengthTrack";
			this.StrengthTrack.Size = new System.Drawing.Size(160, 42);
			this.StrengthTrack.TabIndex = 4;
			this.StrengthTrack.TickStyle = System.Windows.Forms.TickStyle.None;
			this.StrengthTrack.Scroll += new System.EventHandler(this.StrengthTrack_Scroll);
			// 
			// VegetationTab
			// 
			this.VegetationTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.VegetationBrushView,
																						this.panel2});
			this.VegetationTab.Location = new System.Drawing.Point(4, 22);
			this.VegetationTab.Name = "VegetationTab";
			this.VegetationTab.Size = new System.Drawing.Size(288, 235);
			this.VegetationTab.TabIndex = 2;
			this.VegetationTab.Text = "Vegetation Brushes";
			// 
			// VegetationBrushView
			// 
			this.VegetationBrushView.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.VegetationBrushView.ContextMenu = this.VegetationBrushContextMenu;
			this.VegetationBrushView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.VegetationBrushView.HideSelection = false;
			this.VegetationBrushView.LargeImageList = this.LargeImageList;
			this.VegetationBrushView.MultiSelect = false;
			this.VegetationBrushView.Name = "VegetationBrushView";
			this.VegetationBrushView.Size = new System.Drawing.Size(288, 171);
			this.VegetationBrushView.TabIndex = 1;
			this.VegetationBrushView.ItemActivate += new System.EventHandler(this.VegetationBrushView_ItemActivate);
			this.VegetationBrushView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.VegetationBrushView_MouseUp);
			this.VegetationBrushView.SelectedIndexChanged += new System.EventHandler(this.VegetationBrushView_SelectedIndexChanged);
			// 
			// VegetationBrushContextMenu
			// 
			this.VegetationBrushContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									   this.ContextAddVegetationBrush,
																									   this.ContextDeleteVegetationBrush});
			this.VegetationBrushContextMenu.Popup += new System.EventHandler(this.VegetationBrushContextMenu_Popup);
			// 
			// ContextAddVegetationBrush
			// 
			this.ContextAddVegetationBrush.Index = 0;
			this.ContextAddVegetationBrush.Text = "Add Brush...";
			this.ContextAddVegetationBrush.Click += new System.EventHandler(this.ContextAddVegetationBrush_Click);
			// 
			// ContextDeleteVegetationBrush
			// 
			this.ContextDeleteVegetationBrush.Index = 1;
			this.ContextDeleteVegetationBrush.Text = "Delete Brush";
			this.ContextDeleteVegetationBrush.Click += new System.EventHandler(this.ContextDeleteVegetationBrush_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.ButtonEditLayers,
																				 this.LayerSelectionBox,
																				 this.label6,
																				 this.VegetationDensity,
																				 this.label2,
																				 this.label5});
			this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel2.Location = new System.Drawing.Point(0, 171);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(288, 64);
			this.panel2.TabIndex = 0;
			// 
			// VegetationDensity
			// 
			this.VegetationDensity.DecimalPlaces = 2;
			this.VegetationDensity.Location = new System.Drawing.Point(64, 40);
			this.VegetationDensity.Maximum = new System.Decimal(new int[] {
																			  1000,
																			  0,
																			  0,
																			  0});
			this.VegetationDensity.Name = "VegetationDensity";
			this.VegetationDensity.Size = new System.Drawing.Size(80, 20);
			this.VegetationDensity.TabIndex = 0;
			this.VegetationDensity.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.VegetationDensity.Value = new System.Decimal(new int[] {
																			40,
																			0,
																			0,
																			0});
			this.VegetationDensity.ValueChanged += new System.EventHandler(this.VegetationDensity_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 23);
			this.label2.TabIndex = 1;
			this.label2.Text = "Spacing:";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(152, 40);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(56, 23);
			this.label5.TabIndex = 1;
			this.label5.Text = "meters";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 8);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(48, 23);
			this.label6.TabIndex = 2;
			this.label6.Text = "Layer:";
			// 
			// LayerSelectionBox
			// 
			this.LayerSelectionBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LayerSelectionBox.Location = new System.Drawing.Point(64, 8);
			this.LayerSelectionBox.Name = "LayerSelectionBox";
			this.LayerSelectionBox.Size = new System.Drawing.Size(144, 21);
			this.LayerSelectionBox.TabIndex = 3;
			this.LayerSelectionBox.SelectedIndexChanged += new System.EventHandler(this.LayerSelectionBox_SelectedIndexChanged);
			// 
			// ButtonEditLayers
			// 
			this.ButtonEditLayers.Location = new System.Drawing.Point(216, 8);
			this.ButtonEditLayers.Name = "ButtonEditLayers";
			this.ButtonEditLayers.Size = new System.Drawing.Size(64, 23);
			this.ButtonEditLayers.TabIndex = 4;
			this.ButtonEditLayers.Text = "Edit...";
			this.ButtonEditLayers.Click += new System.EventHandler(this.ButtonEditLayers_Click);
			// 
			// HabitatBrushes
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 261);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.BrushTabControl});
			this.Name = "HabitatBrushes";
			this.Text = "Brushes";
			this.BrushTabControl.ResumeLayout(false);
			this.HabitatPage.ResumeLayout(false);
			this.HeightBrushTab.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.StrengthTrack)).EndInit();
			this.VegetationTab.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.VegetationDensity)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion


		/// <summary>
		/// A list item that carries the brush it shows. Brush is null only for the "Single"
		/// vegetation entry.
		/// </summary>
		class HabitatBrushListItem : System.Windows.Forms.ListViewItem
		{
			/// <summary>
			/// Passing null creates the "Single" vegetation entry. Any other value ties the item to
			/// that brush for its lifetime.
			/// </summary>
			public HabitatBrushListItem(HabitatBrush b)
			{
				m_kBrush = b;
			}
			public HabitatBrush Brush
			{
				get { return m_kBrush; }
			}
			/// <summary>
			/// Replaces this item's image with the brush image and labels it with the brush's world
			/// size, so sizes 64 and 32 give "64x32". Does nothing for the brush-less "Single"
			/// entry.
			/// </summary>
			public void UpdateFromBrush()
			{
				if (Brush != null)
				{
					// ImageList here is the owning view's image list, so the item must already be
					// in a ListView, and every caller adds the item before calling this. The
					// Bitmap constructor throws if the file is gone, which is why Unserialize
					// checks File.Exists first.
					Bitmap kBitmap = new Bitmap(m_kBrush.ImagePath);
					// A new item has ImageIndex -1 and adds its image; an item that already has one
					// replaces it in place, so the other items keep their indices.
					if ( this.ImageIndex >= 0)
					{
						// Only the slot at this item's index is swapped, so the new file's image
						// appears under the same index.
						this.ImageList.Images[this.ImageIndex] = kBitmap;
					}
					else
					{
						this.ImageList.Images.Add(kBitmap);
						// The new image was appended last, so its slot is Count - 1.
						this.ImageIndex = this.ImageList.Images.Count - 1;
					}
					this.Text = Brush.WorldSizeX.ToString() + "x" + Brush.WorldSizeZ.ToString();
				}
			}
			HabitatBrush				m_kBrush = null;
		}
		#region Brush UI

		/// <summary>
		/// Activating an item opens the edit dialog on that item's own brush. The image, label and
		/// stored list are refreshed only when the dialog returns OK.
		/// </summary>
		private void BrushView_ItemActivate(object sender, System.EventArgs e)
		{
			if ( BrushView.SelectedItems.Count > 0 )
			{
				HabitatBrushListItem kItem = (HabitatBrushListItem)BrushView.SelectedItems[0];
				HabitatBrushEditDialog kDialog = new HabitatBrushEditDialog(kItem.Brush);
				if(kDialog.ShowDialog(this) == DialogResult.OK)
				{
					kItem.UpdateFromBrush();
					Serialize();
				}
			}
		}

		/// <summary>
		/// Each time the selection changes, the chosen habitat brush goes to the toolbox and is
		/// remembered for MouseUp.
		/// </summary>
		private void BrushView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// One flag is shared by all three views, so a selection change raised while another is
			// being handled is ignored.
			if (!m_bInSelection)
			{
				m_bInSelection = true;
				if (BrushView.SelectedItems.Count > 0 )
				{
					HabitatBrushListItem kItem = (HabitatBrushListItem)BrushView.SelectedItems[0];

					m_kLastSelectedBrush = kItem;
					EnvironmentToolbox.Instance.SelectedHabitatBrush = kItem.Brush;
				}
				m_bInSelection = false;
			}

		}

		/// <summary>
		/// The new brush is only added, given a remote and stored when the dialog returns OK.
		/// Cancelling leaves the views and preferences untouched. The new item is not selected.
		/// </summary>
		private void ContextAddBrush_Click(object sender, System.EventArgs e)
		{
			HabitatBrush kBrush = new HabitatBrush();
			HabitatBrushEditDialog kDialog = new HabitatBrushEditDialog(kBrush);
			if(kDialog.ShowDialog(this) == DialogResult.OK)
			{
				HabitatBrushListItem kItem = new HabitatBrushListItem(kBrush);
				BrushView.Items.Add(kItem);
				kItem.UpdateFromBrush();
				kBrush.CreateRemote();
				Serialize();
			}
		}

		/// <summary>
		/// Deletes the selected habitat brush and selects the first remaining one.
		/// </summary>
		private void ContextDeleteBrush_Click(object sender, System.EventArgs e)
		{
			if ( BrushView.SelectedItems.Count > 0 )
			{
				HabitatBrushListItem kItem = (HabitatBrushListItem)BrushView.SelectedItems[0];
				// The remote brush is destroyed before the item leaves the view. Serialize runs
				// after removal so the deleted brush is not stored.
				kItem.Brush.DestroyRemote();
				BrushView.Items.Remove((HabitatBrushListItem)BrushView.SelectedItems[0]);
				Serialize();
				if (BrushView.Items.Count > 0)
				{
					// Selecting the first remaining brush keeps a brush active in the toolbox.
					BrushView.Items[0].Selected = true;
				}
			}
		}

		/// <summary>
		/// Delete is offered only when an item is selected, so the delete handler's own check
		/// rarely fails.
		/// </summary>
		private void BrushContextMenu_Popup(object sender, System.EventArgs e)
		{
			if ( BrushView.SelectedItems.Count == 0 )
			{
				ContextDeleteBrush.Enabled = false;
			}
			else
			{
				ContextDeleteBrush.Enabled = true;
			}
		}

		/// <summary>
		/// Clicking empty space clears the selection. This restores the last selected brush, or
		/// else the first one, so a brush stays active whenever the list is not empty. Selecting an
		/// item raises SelectedIndexChanged, which updates the toolbox.
		/// </summary>
		private void BrushView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( BrushView.SelectedItems.Count == 0 )
			{
				if (m_kLastSelectedBrush != null && BrushView.Items.Contains(m_kLastSelectedBrush) )
				{
					m_kLastSelectedBrush.Selected = true;
				}
				else
				{
					if (BrushView.Items.Count > 0)
					{
						BrushView.Items[0].Selected = true;
						EnvironmentToolbox.Instance.SelectedHabitatBrush = ((HabitatBrushListItem)BrushView.Items[0]).Brush;
					}
					else
					{
						// With the list empty, both the remembered item and the toolbox selection
						// are cleared.
						m_kLastSelectedBrush = null;
						EnvironmentToolbox.Instance.SelectedHabitatBrush = null;
					}
				}
			}
		}

		/// <summary>
		/// Same edit flow as the habitat list, applied to a height brush.
		/// </summary>
		private void HeightBrushView_ItemActivate(object sender, System.EventArgs e)
		{
			if ( HeightBrushView.SelectedItems.Count > 0 )
			{
				HabitatBrushListItem kItem = (HabitatBrushListItem)HeightBrushView.SelectedItems[0];
				HabitatBrushEditDialog kDialog = new HabitatBrushEditDialog(kItem.Brush);
				if(kDialog.ShowDialog(this) == DialogResult.OK)
				{
					kItem.UpdateFromBrush();
					Serialize();
				}
			}
		}

		/// <summary>
		/// The cast to TerrainHeightBrush holds because both adding and loading put only
		/// TerrainHeightBrush objects into this view.
		/// </summary>
		private void HeightBrushView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!m_bInSelection)
			{
				m_bInSelection = true;
				if (HeightBrushView.SelectedItems.Count > 0 )
				{
					HabitatBrushListItem kItem = (HabitatBrushListItem)HeightBrushView.SelectedItems[0];

					m_kLastSelectedHeightBrush = kItem;
					EnvironmentToolbox.Instance.SelectedHeightBrush = (TerrainHeightBrush)kItem.Brush;
				}
				m_bInSelection = false;
			}
		}

		/// <summary>
		/// Same restore logic as BrushView_MouseUp, applied to the height list and the toolbox's
		/// height brush.
		/// </summary>
		private void HeightBrushView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( HeightBrushView.SelectedItems.Count == 0 )
			{
				if (m_kLastSelectedHeightBrush != null && HeightBrushView.Items.Contains(m_kLastSelectedHeightBrush) )
				{
					m_kLastSelectedHeightBrush.Selected = true;
				}
				else
				{
					if (HeightBrushView.Items.Count > 0)
					{
						HeightBrushView.Items[0].Selected = true;
						EnvironmentToolbox.Instance.SelectedHeightBrush = (TerrainHeightBrush)((HabitatBrushListItem)HeightBrushView.Items[0]).Brush;
					}
					else
					{
						m_kLastSelectedHeightBrush = null;
						EnvironmentToolbox.Instance.SelectedHeightBrush = null;
					}
				}
			}
		}

		/// <summary>
		/// Delete is enabled only when a height brush is selected.
		/// </summary>
		private void HeightBrushContextMenu_Popup(object sender, System.EventArgs e)
		{
			if ( HeightBrushView.SelectedItems.Count == 0 )
			{
				ContextDeleteHeightBrush.Enabled = false;
			}
			else
			{
				ContextDeleteHeightBrush.Enabled = true;
			}
		}

		/// <summary>
		/// Creates a height brush and, on OK, adds it, creates its remote, copies the panel's mode
		/// and strength onto it and saves the list.
		/// </summary>
		private void ContextAddHeightBrush_Click(object sender, System.EventArgs e)
		{
			TerrainHeightBrush kBrush = new TerrainHeightBrush();
			HabitatBrushEditDialog kDialog = new HabitatBrushEditDialog(kBrush);
			if(kDialog.ShowDialog(this) == DialogResult.OK)
			{
				HabitatBrushListItem kItem = new HabitatBrushListItem(kBrush);
				HeightBrushView.Items.Add(kItem);
				kItem.UpdateFromBrush();
				kBrush.CreateRemote();
				// A new height brush takes the apply mode and the track value shown in the panel,
				// as a fraction of the vertical size like ApplyStrength, after its remote has been
				// created.
				kBrush.ApplyMode = ApplyModeCB.SelectedIndex;
				// For example, a track value of 250 on a 500 m terrain stores 0.5. This line reads
				// Document.World.Terrain, which the Document setter fills.
				kBrush.Strength = StrengthTrack.Value / Document.World.Terrain.VerticalSize;
				Serialize();
			}
		}

		/// <summary>
		/// Same order as habitat delete: DestroyRemote, remove, Serialize, then select the first
		/// remaining item.
		/// </summary>
		private void ContextDeleteHeightBrush_Click(object sender, System.EventArgs e)
		{
			if ( HeightBrushView.SelectedItems.Count > 0 )
			{
				HabitatBrushListItem kItem = (HabitatBrushListItem)HeightBrushView.SelectedItems[0];
				kItem.Brush.DestroyRemote();
				HeightBrushView.Items.Remove((HabitatBrushListItem)HeightBrushView.SelectedItems[0]);
				Serialize();
				if (HeightBrushView.Items.Count > 0)
				{
					HeightBrushView.Items[0].Selected = true;
				}
			}		
		}

		/// <summary>
		/// The combo box order maps indices to modes: 0 Relative, 1 Absolute, 2 Level, 3 Smooth.
		/// Every height brush gets the new index as its ApplyMode.
		/// </summary>
		private void ApplyModeCB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			foreach(HabitatBrushListItem kItem in HeightBrushView.Items)
			{
				TerrainHeightBrush kTerrainBrush = (TerrainHeightBrush)kItem.Brush;
				kTerrainBrush.ApplyMode = ApplyModeCB.SelectedIndex;
			}

			// Relative
			if (ApplyModeCB.SelectedIndex == 0)
			{
				if (Document != null && Document.World.Terrain != null)
				{
					// Relative mode lets the height go down as far as it can go up, so the track
					// spans -VerticalSize to +VerticalSize. Without a document the previous
					// minimum stays.
					StrengthTrack.Minimum = -1 * (int)Document.World.Terrain.VerticalSize;
				}
				// The StrengthTB writes in this handler are not wrapped in m_bBlockChangeEvent. If
				// the text changes, StrengthTB_TextChanged parses it and can push the value to the
				// track and the brushes.
				MinHeightLabel.Text = StrengthTrack.Minimum.ToString();
				MaxHeightLabel.Text = StrengthTrack.Maximum.ToString();
				StrengthTB.Text = StrengthTrack.Value.ToString();
			}
			// Absolute
			else if (ApplyModeCB.SelectedIndex == 1)
			{
				StrengthTrack.Minimum = 0;
				// A negative value left over from Relative mode is raised to 0, because Absolute
				// heights start at 0.
				if (StrengthTrack.Value < 0)
				{
					StrengthTrack.Value = 0;
				}
				MinHeightLabel.Text = StrengthTrack.Minimum.ToString();
				MaxHeightLabel.Text = StrengthTrack.Maximum.ToString();
				StrengthTB.Text = StrengthTrack.Value.ToString();
			}
			// Level or smooth
			else
			{
				// Level and Smooth show strength as a 0..1 fraction while the track still counts
				// meters. For example, track 125 on a 500 m terrain shows 0.25.
				StrengthTrack.Minimum = 0;
				if (StrengthTrack.Value < 0)
				{
					StrengthTrack.Value = 0;
				}
				// The labels show the fraction range while the track's Maximum stays at
				// VerticalSize in meters.
				MinHeightLabel.Text = "0.0";
				MaxHeightLabel.Text = "1.0";
				if (Document != null && Document.World.Terrain != null)
				{
					StrengthTB.Text = (StrengthTrack.Value / Document.World.Terrain.VerticalSize).ToString();
				}
			}
			StrengthTrack.Value = StrengthTrack.Value;
		}

		/// <summary>
		/// Takes a height in meters from the slider or text box and turns it into the stored
		/// fraction.
		/// </summary>
		private void ApplyStrength(float fHeight)
		{
			// Height brushes store strength as a fraction of the terrain's vertical size. For
			// example, 250 m on a 500 m terrain gives 0.5, and -250 in Relative mode gives -0.5.
			// Every height brush gets the same value, not just the selected one.
			float fStrength = fHeight  / Document.World.Terrain.VerticalSize;
			foreach(HabitatBrushListItem kItem in HeightBrushView.Items)
			{
				TerrainHeightBrush kTerrainBrush = (TerrainHeightBrush)kItem.Brush;
				kTerrainBrush.Strength = fStrength;
			}
		}

		/// <summary>
		/// Mirrors the slider into the text box in the current mode's units. The brushes always get
		/// the track's meter value, which ApplyStrength then divides.
		/// </summary>
		private void StrengthTrack_Scroll(object sender, System.EventArgs e)
		{
			// Writing StrengthTB.Text raises StrengthTB_TextChanged, and the flag keeps that
			// handler from parsing the text back and setting the track again.
			if (!m_bBlockChangeEvent)
			{
				m_bBlockChangeEvent = true;
				// In Level or Smooth mode the box shows a fraction. For example, track 100 on a
				// 400 m terrain shows 0.25.
				if (ApplyModeCB.SelectedIndex == 2 || ApplyModeCB.SelectedIndex == 3)
				{
					StrengthTB.Text = (StrengthTrack.Value / Document.World.Terrain.VerticalSize).ToString();				
				}
				else
				{
					StrengthTB.Text = StrengthTrack.Value.ToString();
				}
				ApplyStrength(StrengthTrack.Value);
				m_bBlockChangeEvent = false;
			}
		}

		/// <summary>
		/// Parses what the user typed, checks it against the current mode's range, and moves the
		/// slider and the brushes to match.
		/// </summary>
		private void StrengthTB_TextChanged(object sender, System.EventArgs e)
		{
			if(!m_bBlockChangeEvent)
			{
				m_bBlockChangeEvent = true;
				try
				{
					// Partly typed text such as "" or "-" fails to parse. The FormatException is
					// swallowed, and the track and brushes keep their last values.
					float fVal = float.Parse(StrengthTB.Text);
					// Values outside the current mode's range are ignored. Absolute rejects
					// negatives, Relative anything below -VerticalSize, and both reject anything
					// above VerticalSize.
					if (	ApplyModeCB.SelectedIndex == 0 || 
						(ApplyModeCB.SelectedIndex == 1 && fVal >= 0) )
					{
						if (fVal >= -Document.World.Terrain.VerticalSize && fVal <= Document.World.Terrain.VerticalSize)
						{
							// The cast truncates toward zero, so typing 12.7 puts the track at 12.
							// ApplyStrength still receives 12.7, so the brushes can hold a finer
							// strength than the slider shows.
							StrengthTrack.Value = (int)fVal;
							ApplyStrength(fVal);
						}
					}
					else if (ApplyModeCB.SelectedIndex == 2 || ApplyModeCB.SelectedIndex == 3)
					{
						if (fVal >= 0 && fVal <= 1)
						{
							// The 0..1 fraction is scaled back to meters for the track, so 0.25 on
							// a 500 m terrain puts the track at 125.
							StrengthTrack.Value = (int)(fVal * Document.World.Terrain.VerticalSize);
							ApplyStrength(fVal * Document.World.Terrain.VerticalSize);
						}
					}
				}
				catch(FormatException)
				{
				}
				m_bBlockChangeEvent = false;
			}
		}

		/// <summary>
		/// Opens the edit dialog for a real vegetation brush and, on OK, refreshes the item and
		/// saves the list.
		/// </summary>
		private void VegetationBrushView_ItemActivate(object sender, System.EventArgs e)
		{
			// Index 0 is the brush-less "Single" entry and cannot be edited or deleted.
			if ( VegetationBrushView.SelectedItems.Count > 0 && VegetationBrushView.SelectedIndices[0] != 0)
			{
				HabitatBrushListItem kItem = (HabitatBrushListItem)VegetationBrushView.SelectedItems[0];
				HabitatBrushEditDialog kDialog = new HabitatBrushEditDialog(kItem.Brush);
				if(kDialog.ShowDialog(this) == DialogResult.OK)
				{
					kItem.UpdateFromBrush();
					Serialize();
				}
			}		
		}

		/// <summary>
		/// Each time the selection changes, the chosen vegetation brush goes to the toolbox and is
		/// remembered for MouseUp.
		/// </summary>
		private void VegetationBrushView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!m_bInSelection)
			{
				m_bInSelection = true;
				if (VegetationBrushView.SelectedItems.Count > 0 )
				{
					HabitatBrushListItem kItem = (HabitatBrushListItem)VegetationBrushView.SelectedItems[0];

					m_kLastSelectedVegetationBrush = kItem;
					// Selecting the "Single" entry casts its null brush, so the toolbox gets a
					// null vegetation brush.
					EnvironmentToolbox.Instance.SelectedVegetationBrush = (TerrainVegetationBrush)kItem.Brush;
				}
				m_bInSelection = false;
			}
		}

		/// <summary>
		/// Same restore logic as the other views.
		/// </summary>
		private void VegetationBrushView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( VegetationBrushView.SelectedItems.Count == 0 )
			{
				if (m_kLastSelectedVegetationBrush != null && VegetationBrushView.Items.Contains(m_kLastSelectedVegetationBrush) )
				{
					m_kLastSelectedVegetationBrush.Selected = true;
				}
				else
				{
					if (VegetationBrushView.Items.Count > 0)
					{
						// Item 0 is always "Single" here, so this fallback sets a null vegetation
						// brush in the toolbox.
						VegetationBrushView.Items[0].Selected = true;
						EnvironmentToolbox.Instance.SelectedVegetationBrush = (TerrainVegetationBrush)((HabitatBrushListItem)VegetationBrushView.Items[0]).Brush;
					}
					else
					{
						m_kLastSelectedVegetationBrush = null;
						EnvironmentToolbox.Instance.SelectedVegetationBrush = null;
					}
				}
			}
		}

		/// <summary>
		/// Delete is enabled only for a selected item past index 0, which keeps "Single" from being
		/// removed.
		/// </summary>
		private void VegetationBrushContextMenu_Popup(object sender, System.EventArgs e)
		{
			if ( VegetationBrushView.SelectedItems.Count > 0 && VegetationBrushView.SelectedIndices[0] != 0)
			{
				ContextDeleteVegetationBrush.Enabled = true;
			}
			else
			{
				ContextDeleteVegetationBrush.Enabled = false;
			}		
		}

		/// <summary>
		/// Creates a vegetation brush and, on OK, adds it behind the existing items, creates its
		/// remote, gives it the current spacing and saves the list.
		/// </summary>
		private void ContextAddVegetationBrush_Click(object sender, System.EventArgs e)
		{
			TerrainVegetationBrush kBrush = new TerrainVegetationBrush();
			HabitatBrushEditDialog kDialog = new HabitatBrushEditDialog(kBrush);
			if(kDialog.ShowDialog(this) == DialogResult.OK)
			{
				HabitatBrushListItem kItem = new HabitatBrushListItem(kBrush);
				VegetationBrushView.Items.Add(kItem);
				kItem.UpdateFromBrush();
				kBrush.CreateRemote();
				// A new vegetation brush takes the spacing shown in the panel.
				kBrush.Density = (float)VegetationDensity.Value;
				Serialize();
			}		
		}

		/// <summary>
		/// The index check matches the popup rule, so "Single" is never deleted even if this
		/// handler is reached some other way.
		/// </summary>
		private void ContextDeleteVegetationBrush_Click(object sender, System.EventArgs e)
		{
			if ( VegetationBrushView.SelectedItems.Count > 0 && VegetationBrushView.SelectedIndices[0] != 0)
			{
				HabitatBrushListItem kItem = (HabitatBrushListItem)VegetationBrushView.SelectedItems[0];
				kItem.Brush.DestroyRemote();
				VegetationBrushView.Items.Remove((HabitatBrushListItem)VegetationBrushView.SelectedItems[0]);
				Serialize();
				if (VegetationBrushView.Items.Count > 0)
				{
					// Item 0 is "Single", so after a delete the toolbox's vegetation brush becomes
					// null through SelectedIndexChanged.
					VegetationBrushView.Items[0].Selected = true;
				}
			}		
		}

		/// <summary>
		/// The NumericUpDown allows 0 to 1000 with two decimals. That value is copied as a float to
		/// each brush and to the toolbox.
		/// </summary>
		private void VegetationDensity_ValueChanged(object sender, System.EventArgs e)
		{
			// Spacing applies to every vegetation brush and to the toolbox. Index 0 has no brush
			// and is skipped.
			foreach (HabitatBrushListItem kItem in VegetationBrushView.Items)
			{
				if (kItem.Index != 0)
				{
					TerrainVegetationBrush kBrush = (TerrainVegetationBrush)kItem.Brush;
					kBrush.Density = (float)VegetationDensity.Value;
				}
			}
			EnvironmentToolbox.Instance.VegetationDensity = (float)VegetationDensity.Value;
		}

		/// <summary>
		/// Does nothing without a document that has terrain. Otherwise it opens the layer manager
		/// for that terrain, then reloads the box and tries to keep the previous choice.
		/// </summary>
		private void ButtonEditLayers_Click(object sender, System.EventArgs e)
		{
			// The selection is read before the dialog because RefreshVegetationLayerList clears
			// the combo box.
			HabitatVegetationLayer kCurLayer = (HabitatVegetationLayer)LayerSelectionBox.SelectedItem;

			if ( Document != null && Document.World.Terrain != null)
			{
				VegetationLayerManager m = new VegetationLayerManager(Document.World.Terrain);
				m.ShowDialog(this);
				RefreshVegetationLayerList();

				// A layer no longer in the list after the dialog leaves nothing selected.
				if( kCurLayer != null && LayerSelectionBox.Items.Contains(kCurLayer) )
				{
					LayerSelectionBox.SelectedItem = kCurLayer;
				}
				else
				{
					LayerSelectionBox.SelectedItem = null;
				}
			}
		}
		
		/// <summary>
		/// The box is cleared first, even when there is no terrain, so it never shows layers from
		/// an earlier document.
		/// </summary>
		private void RefreshVegetationLayerList()
		{
			LayerSelectionBox.Items.Clear();
			if ( Document != null && Document.World.Terrain != null)
			{
				// Layers are listed in the terrain's own order, and the layer objects themselves
				// are the combo box items.
				foreach(HabitatVegetationLayer kLayer in Document.World.Terrain.VegetationLayers)
				{
					// An empty name is written back to the layer itself as "unnamed", so the
					// rename sticks on the terrain's layer, not only in the list.
					if ( kLayer.Name == null || kLayer.Name.Length == 0 )
					{
						kLayer.Name = "unnamed";
					}
					LayerSelectionBox.Items.Add(kLayer);
				}
			}
		}

		/// <summary>
		/// Every selection change, including a null one, is copied to the toolbox as the active
		/// vegetation layer.
		/// </summary>
		private void LayerSelectionBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnvironmentToolbox.Instance.ActiveVegetationLayer = (HabitatVegetationLayer)LayerSelectionBox.SelectedItem;
		}

		#endregion

		/// <summary>
		/// Rewrites the whole stored list under one preferences key on every change, so a brush
		/// removed from a view is dropped from storage too. The "Single" entry is never written.
		/// </summary>
		private void Serialize()
		{
			// The root element "habitatbrushes" gets one child per brush in list order. The
			// element name records which list the brush belongs to.
			XmlDocument kDoc = new XmlDocument();
			kDoc.AppendChild(kDoc.CreateElement("habitatbrushes"));

			foreach (HabitatBrushListItem kItem in BrushView.Items)
			{
				XmlElement kEl = XmlHelper.AppendElement(kDoc.DocumentElement, "habitatbrush");
				XmlHelper.SafeReplaceValue(kEl, "imagepath", kItem.Brush.ImagePath);
				XmlHelper.SafeReplaceValue(kEl, "width", kItem.Brush.WorldSizeX);
				XmlHelper.SafeReplaceValue(kEl, "height", kItem.Brush.WorldSizeZ);
			}
			foreach (HabitatBrushListItem kItem in HeightBrushView.Items)
			{
				// Height brushes also store strength as a fraction of vertical size, plus bias,
				// detail level and the apply mode index.
				XmlElement kEl = XmlHelper.AppendElement(kDoc.DocumentElement, "heightbrush");
				TerrainHeightBrush kTerrainBrush = (TerrainHeightBrush)kItem.Brush;
				XmlHelper.SafeReplaceValue(kEl, "imagepath", kItem.Brush.ImagePath);
				XmlHelper.SafeReplaceValue(kEl, "width", kItem.Brush.WorldSizeX);
				XmlHelper.SafeReplaceValue(kEl, "height", kItem.Brush.WorldSizeZ);
				XmlHelper.SafeReplaceValue(kEl, "strength", kTerrainBrush.Strength);
				XmlHelper.SafeReplaceValue(kEl, "bias", kTerrainBrush.Bias);
				XmlHelper.SafeReplaceValue(kEl, "detaillevel", kTerrainBrush.DetailLevel);
				XmlHelper.SafeReplaceValue(kEl, "applymode", kTerrainBrush.ApplyMode);
			}
			foreach (HabitatBrushListItem kItem in VegetationBrushView.Items)
			{
				if (kItem.Index != 0)
				{
					// "imagepath", "width" and "height" use the same element names in all three
					// lists, so Unserialize reads them the same way.
					XmlElement kEl = XmlHelper.AppendElement(kDoc.DocumentElement, "vegetationbrush");
					TerrainVegetationBrush kTerrainBrush = (TerrainVegetationBrush)kItem.Brush;
					XmlHelper.SafeReplaceValue(kEl, "imagepath", kTerrainBrush.ImagePath);
					XmlHelper.SafeReplaceValue(kEl, "width", kTerrainBrush.WorldSizeX);
					XmlHelper.SafeReplaceValue(kEl, "height", kTerrainBrush.WorldSizeZ);
					XmlHelper.SafeReplaceValue(kEl, "density", kTerrainBrush.Density);
				}
			}

			// This key must match the one Unserialize reads, or saved brushes will not load.
			Preferences.Store("HabitatBrushes.Brushes", kDoc);
		}
		
		/// <summary>
		/// Rebuilds the three lists from preferences. It does not call CreateRemote; the Document
		/// setter does that once a document arrives.
		/// </summary>
		private void Unserialize()
		{
			// Without stored preferences the lists start empty, apart from "Single".
			XmlDocument kDoc = (XmlDocument)Preferences.Retrieve("HabitatBrushes.Brushes");
			if (kDoc != null)
			{
				// SelectNodes with a bare name matches only direct children of the root, in
				// document order.
				XmlNodeList kNodes = kDoc.DocumentElement.SelectNodes("habitatbrush");
				foreach(XmlElement kEl in kNodes)
				{
					string strPath = XmlHelper.GetTextValue(kEl, "imagepath");
					// Entries whose image file no longer exists are dropped silently, and the next
					// Serialize removes them from the preferences too.
					if (File.Exists(strPath))
					{
						HabitatBrush kBrush = new HabitatBrush();
						// Reads the path again rather than reusing strPath. Both come from the
						// same element.
						kBrush.ImagePath = XmlHelper.GetTextValue(kEl, "imagepath");
						kBrush.WorldSizeX = XmlHelper.GetFloatValue(kEl, "width");
						kBrush.WorldSizeZ = XmlHelper.GetFloatValue(kEl, "height");
						HabitatBrushListItem kItem = new HabitatBrushListItem(kBrush);
						BrushView.Items.Add(kItem);
						// The item is added to the view before UpdateFromBrush, because that
						// method needs the view's ImageList.
						kItem.UpdateFromBrush();
					}
				}

				kNodes = kDoc.DocumentElement.SelectNodes("heightbrush");
				foreach(XmlElement kEl in kNodes)
				{
					string strPath = XmlHelper.GetTextValue(kEl, "imagepath");
					if (File.Exists(strPath))
					{
						TerrainHeightBrush kTerrainBrush = new TerrainHeightBrush();
						kTerrainBrush.ImagePath = XmlHelper.GetTextValue(kEl, "imagepath");
						kTerrainBrush.WorldSizeX = XmlHelper.GetFloatValue(kEl, "width");
						kTerrainBrush.WorldSizeZ = XmlHelper.GetFloatValue(kEl, "height");
						kTerrainBrush.Strength = XmlHelper.GetFloatValue(kEl, "strength");
						kTerrainBrush.Bias = XmlHelper.GetFloatValue(kEl, "bias");
						// Detail level and apply mode are read as integers. The others are floats,
						// matching how Serialize wrote them.
						kTerrainBrush.DetailLevel = XmlHelper.GetIntValue(kEl, "detaillevel");
						kTerrainBrush.ApplyMode = XmlHelper.GetIntValue(kEl, "applymode");
						HabitatBrushListItem kItem = new HabitatBrushListItem(kTerrainBrush);
						HeightBrushView.Items.Add(kItem);
						kItem.UpdateFromBrush();
					}
				}
				// Stored vegetation brushes are appended after the "Single" entry, keeping their
				// saved order.
				kNodes = kDoc.DocumentElement.SelectNodes("vegetationbrush");
				foreach(XmlElement kEl in kNodes)
				{
					string strPath = XmlHelper.GetTextValue(kEl, "imagepath");
					if (File.Exists(strPath))
					{
						TerrainVegetationBrush kTerrainBrush = new TerrainVegetationBrush();
						kTerrainBrush.ImagePath = XmlHelper.GetTextValue(kEl, "imagepath");
						kTerrainBrush.WorldSizeX = XmlHelper.GetFloatValue(kEl, "width");
						kTerrainBrush.WorldSizeZ = XmlHelper.GetFloatValue(kEl, "height");
						// The stored density is restored per brush. The spin box and the toolbox
						// keep the default of 40 until the user changes it.
						kTerrainBrush.Density = XmlHelper.GetFloatValue(kEl, "density");
						HabitatBrushListItem kItem = new HabitatBrushListItem(kTerrainBrush);
						VegetationBrushView.Items.Add(kItem);
						kItem.UpdateFromBrush();
					}
				}
			}
		}

	}
}
