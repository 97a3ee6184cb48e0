/*
 * A floating tool window whose push-style radio buttons choose the editing mode of the active
 * placement view. Each button handler pops the mode on top of the view's mode stack and pushes one
 * of the mode objects held in this form's fields. Other code configures those objects through the
 * setters below (templates, brushes, layers, density), whether or not the mode is active. When the
 * palette manager reports a new document, the form finds the view to drive and checks Place
 * without touching the stack. Selecting a river or shore effect pushes an anchor mode that has no
 * button.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Controls;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class EnvironmentToolbox : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by the constructor, so it holds the most recently built toolbox and stays null until
		/// one exists.
		/// </summary>
		private static EnvironmentToolbox ms_kInstance = null;

		static public EnvironmentToolbox Instance
		{
			get
			{
				return ms_kInstance;
			}
		}
			
		private System.Windows.Forms.RadioButton PlacementMode;
		private System.Windows.Forms.RadioButton HabitatCreationMode;
		private System.Windows.Forms.RadioButton RoadEditMode;
		private System.Windows.Forms.RadioButton HabitatEditMode;
		private System.Windows.Forms.RadioButton HabitatPaintMode;
		private System.Windows.Forms.RadioButton TreePlacementMode;
		private System.Windows.Forms.RadioButton TreeEraseMode;
		private System.Windows.Forms.RadioButton TerrainEditMode;
		private System.Windows.Forms.RadioButton TreeEraseBrushMode;

		/// <summary>
		/// Each mode object is created once per toolbox and pushed again on every switch, so
		/// settings given through the setters persist across mode changes.
		/// </summary>
		private GartaRa.Tools.SLED.Controls.PlacementMode m_kPlacementMode = new GartaRa.Tools.SLED.Controls.PlacementMode();
		private SizedHabitatMode m_kHabitatCreationMode = new SizedHabitatMode();
		private GartaRa.Tools.SLED.Controls.HabitatEditMode m_kHabitatEditMode = new GartaRa.Tools.SLED.Controls.HabitatEditMode();
		private PaintHabitatMode m_kHabitatPaintMode = new PaintHabitatMode();
		private GartaRa.Tools.SLED.Controls.RoadEditMode m_kRoadEditMode = new GartaRa.Tools.SLED.Controls.RoadEditMode();
		private RiverMeshEditMode m_kRiverEditMode = new RiverMeshEditMode();
		private CurveAnchorEditMode m_kShoreEditMode = new CurveAnchorEditMode();
		private EditTerrainMode m_kTerrainEditMode = new EditTerrainMode();
		private TreePlaceSingleMode m_kTreePlaceSingleMode = new TreePlaceSingleMode();
		private TreeRemoveMode m_kTreeRemoveMode = new TreeRemoveMode();
		private TreeRemoveBrushMode m_kTreeRemoveBrushMode = new TreeRemoveBrushMode();

		private SLEDDoc m_kDocument;
		/// <summary>
		/// The view whose mode stack the handlers change; while it is null every button handler
		/// does nothing.
		/// </summary>
		private TeslaViewPanelSLED m_kCurrentView;
		
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True while this form changes Checked itself, so the CheckedChanged handlers leave the
		/// view's mode stack alone.
		/// </summary>
		private bool m_bSupressChange = false;

		public EnvironmentToolbox()
		{
			InitializeComponent();
			// Reads MainForm.theForm, so that form must exist before the toolbox is constructed.
			MainForm.theForm.PaletteManager.DocumentChanged += 
				new PaletteManager.DocumentChangedHandler(OnDocumentChanged);

			ms_kInstance = this;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Delegates

		private void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			Document = e.document;
		}

		#endregion

		public SLEDDoc Document
		{
			get
			{
				return m_kDocument;
			}
			
			set
			{
				m_kDocument = value;

				if (m_kDocument != null)
				{
					// Only a PlacementView yields a TeslaViewPanelSLED; any other active view
					// leaves CurrentView null.
					if (MainForm.ActiveSLEDView is PlacementView)
					{
						m_kCurrentView = ((PlacementView)MainForm.ActiveSLEDView).TeslaViewPanelSLED;
					}

					else
					{
						m_kCurrentView = null;
					}
				}

				else
				{
					m_kCurrentView = null;
				}
				
				// With suppression on, checking Place only moves the button highlight; the view's
				// stack is not popped or pushed here.
				m_bSupressChange = true;

				PlacementMode.Checked = true;

				m_bSupressChange = false;

			}
		}

		public TeslaViewPanelSLED CurrentView
		{
			get
			{
				return m_kCurrentView;
			}
		}
						
		/// <summary>
		/// Before a save, tells the four modes that keep a dummy layer (habitat paint, terrain
		/// edit, single tree placement, tree brush removal) to destroy it; no other mode is called.
		/// </summary>
		public void PrepareForSave()
		{
			m_kHabitatPaintMode.DestroyDummyLayer();
			m_kTerrainEditMode.DestroyDummyLayer();
			m_kTreePlaceSingleMode.DestroyDummyLayer();
			m_kTreeRemoveBrushMode.DestroyDummyLayer();
		}

		#region Properties

		// -----------------------------------
		// Mode setting:
		// -----------------------------------
		public HabitatTemplate SelectedHabitatTemplate
		{
			set
			{
				m_kHabitatCreationMode.Template = value;
			}
		}				
		
		public HabitatTextureMask SelectedTextureMaskTemplate
		{
			set
			{
				m_kHabitatCreationMode.Mask = value;
			}
		}

		public RoadTemplate SelectedRoadTemplate
		{
			set
			{
				m_kRoadEditMode.Template = value;
			}
		}

		public HabitatBrush SelectedHabitatBrush
		{
			set
			{
				m_kHabitatPaintMode.Brush = value;
			}
		}

		/// <summary>
		/// The int is handed straight to the paint mode's BinaryMaskLayer.
		/// </summary>
		public int SelectedBinaryMaskID
		{
			set
			{
				m_kHabitatPaintMode.BinaryMaskLayer = value;
			}
		}

		public HabitatTemplate SelectedBinaryMaskTemplate
		{
			set
			{
				m_kHabitatPaintMode.Template = value;
			}
		}

		public TerrainRiverMesh SelectedRiverMesh
		{
			set
			{
				// Parent is read from m_kCurrentView at selection time, because a document change
				// can replace the view.
				m_kRiverEditMode.Parent = m_kCurrentView;
				m_kRiverEditMode.River = value;
				PushAnchorMode(m_kRiverEditMode);
			}
		}

		public TerrainShoreEffect SelectedShoreEffect
		{
			set
			{
				m_kShoreEditMode.Parent = m_kCurrentView;
				m_kShoreEditMode.Owner = value;
				PushAnchorMode(m_kShoreEditMode);
			}
		}

		/// <summary>
		/// The anchor modes have no button: selecting a river or shore effect swaps the mode on top
		/// for theirs and unchecks every button, so that any button swaps it back.
		/// </summary>
		private void PushAnchorMode(CurveAnchorEditMode kMode)
		{
			m_bSupressChange = true;
			// Every control added in InitializeComponent is a RadioButton, so the cast in this
			// loop holds; unchecking them all means the next click on any button raises
			// CheckedChanged.
			foreach (RadioButton kButton in Controls)
			{
				kButton.Checked = false;
			}
			m_bSupressChange = false;

			// Popping before pushing keeps the stack depth unchanged: the toolbox mode on top is
			// replaced, not stacked.
			CurrentView.PopMode();
			CurrentView.PushMode(kMode);
		}

		public TerrainHeightBrush SelectedHeightBrush
		{
			set
			{
				m_kTerrainEditMode.Brush = value;
			}
		}

		/// <summary>
		/// One brush is shared by single tree placement and brush removal.
		/// </summary>
		public TerrainVegetationBrush SelectedVegetationBrush
		{
			set
			{
				m_kTreePlaceSingleMode.Brush = value;
				m_kTreeRemoveBrushMode.Brush = value;
			}
		}

		public HabitatVegetationLayer ActiveVegetationLayer
		{
			set
			{
				m_kTreePlaceSingleMode.VegetationLayer = value;
				m_kTreeRemoveBrushMode.VegetationLayer = value;
			}
		}

		public float VegetationDensity
		{
			set
			{
				// Only the placement mode takes a density; brush removal ignores it.
				m_kTreePlaceSingleMode.Density = value;
			}
		}

		#endregion

		/// <summary>
		/// Lays out nine 32-by-32 buttons in two columns on one form. Since they share one
		/// container, checking one unchecks the rest, which also raises CheckedChanged on the
		/// button being cleared.
		/// </summary>
		private void InitializeComponent()
		{
			this.PlacementMode = new System.Windows.Forms.RadioButton();
			this.HabitatCreationMode = new System.Windows.Forms.RadioButton();
			this.RoadEditMode = new System.Windows.Forms.RadioButton();
			this.HabitatEditMode = new System.Windows.Forms.RadioButton();
			this.HabitatPaintMode = new System.Windows.Forms.RadioButton();
			this.TreePlacementMode = new System.Windows.Forms.RadioButton();
			this.TreeEraseMode = new System.Windows.Forms.RadioButton();
			this.TerrainEditMode = new System.Windows.Forms.RadioButton();
			this.TreeEraseBrushMode = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// PlacementMode
			// 
			this.PlacementMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.PlacementMode.Name = "PlacementMode";
			this.PlacementMode.Size = new System.Drawing.Size(32, 32);
			this.PlacementMode.TabIndex = 0;
			this.PlacementMode.Text = "Place";
			this.PlacementMode.CheckedChanged += new System.EventHandler(this.PlacementMode_CheckedChanged);
			// 
			// HabitatCreationMode
			// 
			this.HabitatCreationMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.HabitatCreationMode.Location = new System.Drawing.Point(32, 0);
			this.HabitatCreationMode.Name = "HabitatCreationMode";
			this.HabitatCreationMode.Size = new System.Drawing.Size(32, 32);
			this.HabitatCreationMode.TabIndex = 0;
			this.HabitatCreationMode.Text = "Hab";
			this.HabitatCreationMode.CheckedChanged += new System.EventHandler(this.HabitatCreationMode_CheckedChanged);
			// 
			// RoadEditMode
			// 
			this.RoadEditMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.RoadEditMode.Location = new System.Drawing.Point(32, 32);
			this.RoadEditMode.Name = "RoadEditMode";
			this.RoadEditMode.Size = new System.Drawing.Size(32, 32);
			this.RoadEditMode.TabIndex = 0;
			this.RoadEditMode.Text = "Road";
			this.RoadEditMode.CheckedChanged += new System.EventHandler(this.RoadEditMode_CheckedChanged);
			// 
			// HabitatEditMode
			// 
			this.HabitatEditMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.HabitatEditMode.Location = new System.Drawing.Point(0, 32);
			this.HabitatEditMode.Name = "HabitatEditMode";
			this.HabitatEditMode.Size = new System.Drawing.Size(32, 32);
			this.HabitatEditMode.TabIndex = 0;
			this.HabitatEditMode.Text = "Edit";
			this.HabitatEditMode.CheckedChanged += new System.EventHandler(this.HabitatEditMode_CheckedChanged);
			// 
			// HabitatPaintMode
			// 
			this.HabitatPaintMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.HabitatPaintMode.Location = new System.Drawing.Point(0, 64);
			this.HabitatPaintMode.Name = "HabitatPaintMode";
			this.HabitatPaintMode.Size = new System.Drawing.Size(32, 32);
			this.HabitatPaintMode.TabIndex = 0;
			this.HabitatPaintMode.Text = "Brush";
			this.HabitatPaintMode.CheckedChanged += new System.EventHandler(this.HabitatPaintMode_CheckedChanged);
			// 
			// TreePlacementMode
			// 
			this.TreePlacementMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.TreePlacementMode.Location = new System.Drawing.Point(0, 96);
			this.TreePlacementMode.Name = "TreePlacementMode";
			this.TreePlacementMode.Size = new System.Drawing.Size(32, 32);
			this.TreePlacementMode.TabIndex = 0;
			this.TreePlacementMode.Text = "Tree";
			this.TreePlacementMode.CheckedChanged += new System.EventHandler(this.TreePlacementMode_CheckedChanged);
			// 
			// TreeEraseMode
			// 
			this.TreeEraseMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.TreeEraseMode.Location = new System.Drawing.Point(0, 128);
			this.TreeEraseMode.Name = "TreeEraseMode";
			this.TreeEraseMode.Size = new System.Drawing.Size(32, 32);
			this.TreeEraseMode.TabIndex = 0;
			this.TreeEraseMode.Text = "AxeRect";
			this.TreeEraseMode.CheckedChanged += new System.EventHandler(this.TreeEraseMode_CheckedChanged);
			// 
			// TerrainEditMode
			// 
			this.TerrainEditMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.TerrainEditMode.Location = new System.Drawing.Point(32, 64);
			this.TerrainEditMode.Name = "TerrainEditMode";
			this.TerrainEditMode.Size = new System.Drawing.Size(32, 32);
			this.TerrainEditMode.TabIndex = 0;
			this.TerrainEditMode.Text = "Terrain";
			this.TerrainEditMode.CheckedChanged += new System.EventHandler(this.TerrainEditMode_CheckedChanged);
			// 
			// TreeEraseBrushMode
			// 
			this.TreeEraseBrushMode.Appearance = System.Windows.Forms.Appearance.Button;
			this.TreeEraseBrushMode.Location = new System.Drawing.Point(32, 96);
			this.TreeEraseBrushMode.Name = "TreeEraseBrushMode";
			this.TreeEraseBrushMode.Size = new System.Drawing.Size(32, 32);
			this.TreeEraseBrushMode.TabIndex = 0;
			this.TreeEraseBrushMode.Text = "Axe";
			this.TreeEraseBrushMode.CheckedChanged += new System.EventHandler(this.TreeEraseBrushMode_CheckedChanged);
			// 
			// EnvironmentToolbox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(66, 170);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	 this.PlacementMode,
																																	 this.HabitatCreationMode,
																																	 this.RoadEditMode,
																																	 this.HabitatEditMode,
																																	 this.HabitatPaintMode,
																																	 this.TreePlacementMode,
																																	 this.TreeEraseMode,
																																	 this.TerrainEditMode,
																																	 this.TreeEraseBrushMode});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "EnvironmentToolbox";
			this.Text = "Tools";
			this.ResumeLayout(false);
		}

		#region Event Callbacks

		private void PlacementMode_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each handler acts only when its own button becomes checked, so the event from the
			// button being cleared is ignored. Example: clicking Road fires Place's handler with
			// Checked false (no action) and Road's with true (pop, push).
			if (!m_bSupressChange && PlacementMode.Checked && CurrentView != null)
			{
				// Pop off the last mode
				CurrentView.PopMode();

				CurrentView.PushMode(m_kPlacementMode);
			}
		}

		private void HabitatCreationMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && HabitatCreationMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kHabitatCreationMode);
			}
		}

		private void HabitatEditMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && HabitatEditMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kHabitatEditMode);
			}
		}

		private void RoadEditMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && RoadEditMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kRoadEditMode);
			}
		}

		private void HabitatPaintMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && HabitatPaintMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kHabitatPaintMode);
			}
		}

		private void TerrainEditMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && TerrainEditMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kTerrainEditMode);
			}
		}

		/// <summary>
		/// The "AxeRect" button pushes TreeRemoveMode, and the "Axe" button below pushes the brush
		/// variant.
		/// </summary>
		private void TreeEraseMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && TreeEraseMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kTreeRemoveMode);
			}
		}

		private void TreePlacementMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && TreePlacementMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kTreePlaceSingleMode);
			}
		}

		private void TreeEraseBrushMode_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bSupressChange && TreeEraseBrushMode.Checked && CurrentView != null)
			{
				CurrentView.PopMode();

				CurrentView.PushMode(m_kTreeRemoveBrushMode);
			}
		}

		#endregion
	}
}
