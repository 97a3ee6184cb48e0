using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Belief.Math3D;

using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.TypeEditors;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// Environment mode that sizes the selected habitat layer by dragging over the terrain.
	/// </summary>
	public class SizedHabitatMode : BaseEnvironmentMode
	{
		/// <summary>
		/// Set when a left press makes a layer; while false, moving with the left button resizes
		/// nothing but still consumes the event.
		/// </summary>
		bool m_bDrawBox = false;
		Vector2D m_kStartPos;
		System.Drawing.Point m_kBoxStart;

		public SizedHabitatMode()
		{
		}

		/// <summary>
		/// A left press with a template and a mask chosen makes a new layer of that template,
		/// masked by a copy of the mask, at the pressed ground point, and selects it; the drag then
		/// sizes it.
		/// </summary>
		public override bool HandleMouseDown( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				if ( Template != null && Mask != null )
				{
					RealParent.SLEDCamera.GetGroundPoint( e.X, e.Y, out m_kStartPos );

					HabitatTextureMask kMask = Mask.Clone();
					kMask.Center = m_kStartPos;

					HabitatLayer kLayer = Template.Clone();
					kLayer.Name = WorldTerrain.GetUniqueLayerName( Template.Name );
					kLayer.Mask = kMask;
					WorldTerrain.AddLayer( kLayer );

					WorldTerrain.SelectedLayer = new HabitatLayerEditor( kLayer );
					MainForm.SetEditObject( WorldTerrain.SelectedLayer );
					m_bDrawBox = true;
				}
				return true;
			}
			return false;
		}

		public override bool HandleMouseMove( MouseEventArgs e, Point Delta )
		{
			base.HandleMouseMove (e, Delta);

			if ( e.Button == MouseButtons.Left )
			{
				if( m_bDrawBox == true )
				{
					// update the HabitatLayer here
					Vector3D point;
					// The ground point's x and z become the layer's 2D x and y, so the drag is
					// measured on the ground plane, not in screen pixels.
					RealParent.SLEDCamera.GetGroundPoint( e.X, e.Y, out point );

					Vector2D pos = new Vector2D( point.x, point.z );
					// Size is the absolute difference, so dragging in any direction gives a
					// positive size; for example a start of (10, 20) and a cursor at (4, 25) give
					// a size of (6, 5).
					Vector2D size = (pos - m_kStartPos).Abs();

					WorldTerrain.SelectedLayer.Size = size;

					// The start point stays pinned at the corner opposite the cursor, so the
					// rectangle grows away from where the drag began; Size must be set first so
					// the corner setter places it with the new extent.
					if( pos.x >= m_kStartPos.x && pos.y >= m_kStartPos.y )
					{
						// top left in place
						WorldTerrain.SelectedLayer.TopLeft = m_kStartPos;
					}
					else if( pos.x < m_kStartPos.x && pos.y < m_kStartPos.y )
					{
						// bottom right in place
						WorldTerrain.SelectedLayer.BottomRight = m_kStartPos;
					}
					else if( pos.x < m_kStartPos.x && pos.y >= m_kStartPos.y )
					{
						// top right in place
						WorldTerrain.SelectedLayer.TopRight = m_kStartPos;
					}
					else
					{
						// bottom left in place
						WorldTerrain.SelectedLayer.BottomLeft = m_kStartPos;
					}
					RealParent.Refresh();
				}

				// A left drag is always reported as handled, even when no box is being drawn.
				return true;
			}

			return false;
		}

		public override bool HandleMouseUp( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Left )
			{
				if( m_bDrawBox == true )
				{
					m_bDrawBox = false;
				}
				return true;
			}
			return false; // signifies that this mouse was not handled by the tool
		}
	}

	/// <summary>
	/// Type editor for terrain height values.
	/// </summary>
	public class TerrainHeightEditor : ITypeEditor
	{
		private TerrainHeightEditorControl m_EditControl;
		private Rectangle m_EditRect;
		private Property m_EditProperty;

		/// <summary>
		/// Constructor
		/// </summary>
		public TerrainHeightEditor()
		{
			m_EditControl = new TerrainHeightEditorControl();
			
			// Override the border so it doesn't look so ugly
			m_EditControl.TextBox.BorderStyle = BorderStyle.None;
		}

		/// <summary>
		/// Control
		/// </summary>
		public Control Control
		{
			get { return m_EditControl; }
		}

		/// <summary>
		/// Computes the editing rectangle of the control.
		/// </summary>
		public Rectangle EditRect
		{
			get { return m_EditRect; }
			set
			{
				m_EditRect = value;
				m_EditControl.Left = m_EditRect.Left;
				m_EditControl.Top = m_EditRect.Top;
				m_EditControl.Width = m_EditRect.Width;
				m_EditControl.Height = m_EditRect.Height;
			}
		}

		/// <summary>
		/// The parent control under which the editor is to be hosted.
		/// </summary>
		public Control Parent
		{
			get { return m_EditControl.Parent; }
			set { m_EditControl.Parent = value; }
		}

		/// <summary>
		/// Activates the editing process of the type editor.
		/// </summary>
		public void Edit()
		{
			m_EditControl.Show();
			m_EditControl.Focus();
		}

		/// <summary>
		/// The property reference being edited by the type editor.
		/// </summary>
		public Property EditProperty
		{
			get { return m_EditProperty; }
			set
			{
				m_EditProperty = value;
				// Shows the current value as text; Close parses that text back, so it must stay in
				// a form float.Parse accepts.
				m_EditControl.TextBox.Text = m_EditProperty.Value.ToString();
			}
		}

		/// <summary>
		/// Completed
		/// </summary>
		public event CancelEventHandler Completed;

		/// <summary>
		/// Closes the type editor referenced by the property.
		/// </summary>
		public void Close() 
		{ 
			// Set the value on the property
			try
			{
				m_EditProperty.Value = float.Parse( m_EditControl.TextBox.Text );
			}
			catch( FormatException )
			{
				// Text is not a number; keep the previous value
			}
			
			// Release the control
			m_EditControl.Dispose();
		}
	}


	/// <summary>
	/// User control for editing a terrain height, with a button to pick the height from the terrain.
	/// </summary>
	public class TerrainHeightEditorControl : UserControl
	{
		private System.Windows.Forms.Button SelectFromTerrain;
		private System.Windows.Forms.TextBox HeightValueTB;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public TerrainHeightEditorControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Keeps the pick button in the system colour rather than any colour inherited from the
			// hosting grid.
			Button.BackColor = SystemColors.Control;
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

		  //! Designer generated code
		  //!----------------------------------------------------------------------------
		  //!  InitializeComponent
		  //!----------------------------------------------------------------------------
		  private void InitializeComponent()
		  {
			  this.SelectFromTerrain = new System.Windows.Forms.Button();
			  this.HeightValueTB = new System.Windows.Forms.TextBox();
			  this.SuspendLayout();
			  // 
			  // SelectFromTerrain
			  // 
			  this.SelectFromTerrain.Dock = System.Windows.Forms.DockStyle.Right;
			  this.SelectFromTerrain.Location = new System.Drawing.Point(208, 0);
			  this.SelectFromTerrain.Name = "SelectFromTerrain";
			  this.SelectFromTerrain.Size = new System.Drawing.Size(24, 24);
			  this.SelectFromTerrain.TabIndex = 0;
			  this.SelectFromTerrain.Text = "...";
			  this.SelectFromTerrain.Click += new System.EventHandler(this.SelectFromTerrain_Click);
			  // 
			  // HeightValueTB
			  // 
			  this.HeightValueTB.Dock = System.Windows.Forms.DockStyle.Fill;
			  this.HeightValueTB.Name = "HeightValueTB";
			  this.HeightValueTB.Size = new System.Drawing.Size(208, 20);
			  this.HeightValueTB.TabIndex = 1;
			  this.HeightValueTB.Text = "textBox1";
			  // 
			  // FileEditorControl
			  // 
			  this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.HeightValueTB,
                                                                          this.SelectFromTerrain});
			  this.Name = "FileEditorControl";
			  this.Size = new System.Drawing.Size(232, 24);
			  this.ResumeLayout(false);
		  }

		/// <summary>
		/// TextBox
		/// </summary>
		public TextBox TextBox
		{
			get { return HeightValueTB; }
		}

		/// <summary>
		/// Button
		/// </summary>
		public Button Button
		{
			get { return SelectFromTerrain; }
		}

		private void SelectFromTerrain_Click(object sender, System.EventArgs e)
		{
			((PlacementView)MainForm.ActiveSLEDView).TeslaViewPanelSLED.PushMode(new PickTerrainHeightEnvironmentMode(((PlacementView)MainForm.ActiveSLEDView).TeslaViewPanelSLED, this));
		}
	}
}
