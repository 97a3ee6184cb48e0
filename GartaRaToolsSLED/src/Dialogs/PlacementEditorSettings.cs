/*
 * Keeps a palette of view toggles in step with whichever document the palette manager reports as
 * current. Setting Document moves the grid event subscriptions from the old document to the new
 * one, enables or disables every control, and fills the controls under the loading flag. Each
 * control's change handler then writes one value to the grid, the world, the terrain or the
 * placement view. Grid height and spacing also flow the other way, as the grid's update events
 * bring its values back into the two number boxes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// View settings of the placement view: the grid, the object labels, the sky dome and the
	/// vegetation. Everything is disabled while there is no document. The grid's setters render
	/// the cameras themselves.
	/// </summary>
	public class PlacementEditorSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox GridVisible;
		private System.Windows.Forms.CheckBox GridAttached;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown GridHeight;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown GridSpacing;
		private System.Windows.Forms.CheckBox Labels;
		private System.Windows.Forms.CheckBox SkyDome;
		private System.Windows.Forms.CheckBox Vegetation;

		private SLEDDoc m_kDocument = null;

		/// <summary>
		/// Set while the controls are filled from the document, so their change events write
		/// nothing back.
		/// </summary>
		private bool m_bLoading = false;

		/// <summary>
		/// One delegate instance is kept so that the same object added to a grid's events can later
		/// be removed from them.
		/// </summary>
		private EventHandler m_kGridUpdatedHandler;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PlacementEditorSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_kGridUpdatedHandler = new EventHandler(OnGridUpdated);
			MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChanged);
			// Starting with no document disables every control until the palette manager reports
			// one.
			Document = null;
		}

		private void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			Document = e.document;
		}

		/// <summary>
		/// Follows the grid of the new document's world, whose height and spacing also change
		/// from elsewhere (the grid follows the selection).
		/// </summary>
		public SLEDDoc Document
		{
			get { return m_kDocument; }
			set
			{
				// Unsubscribing before the field changes stops the old grid from calling
				// OnGridUpdated, which reads from whatever m_kDocument holds.
				if (m_kDocument != null)
				{
					m_kDocument.World.GridController.HeightUpdated -= m_kGridUpdatedHandler;
					m_kDocument.World.GridController.SpacingUpdated -= m_kGridUpdatedHandler;
				}

				m_kDocument = value;

				// The labels are disabled as well. The change handlers use m_kDocument without a
				// null check, so they must not run while there is no document.
				foreach (Control c in Controls)
				{
					c.Enabled = (m_kDocument != null);
				}

				if (m_kDocument != null)
				{
					m_kDocument.World.GridController.HeightUpdated += m_kGridUpdatedHandler;
					m_kDocument.World.GridController.SpacingUpdated += m_kGridUpdatedHandler;

					m_bLoading = true;
					GridVisible.Checked = m_kDocument.World.GridController.Visible;
					GridAttached.Checked = m_kDocument.World.GridController.Attached;
					Labels.Checked = MainForm.theForm.PlacementView.HUDVisible;
					SkyDome.Checked = m_kDocument.World.RenderSkyDome;
					// Mission files have no terrain of their own.
					Vegetation.Enabled = (m_kDocument.World.Terrain != null);
					// The && stops at a missing terrain, which leaves the box unchecked without
					// reading RenderVegetation.
					Vegetation.Checked = Vegetation.Enabled && m_kDocument.World.Terrain.RenderVegetation;
					m_bLoading = false;

					// This is called after the flag is cleared because it sets the flag itself
					// while filling height and spacing.
					OnGridUpdated(null, null);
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
			this.GridVisible = new System.Windows.Forms.CheckBox();
			this.GridAttached = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.GridHeight = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.GridSpacing = new System.Windows.Forms.NumericUpDown();
			this.Labels = new System.Windows.Forms.CheckBox();
			this.SkyDome = new System.Windows.Forms.CheckBox();
			this.Vegetation = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.GridHeight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GridSpacing)).BeginInit();
			this.SuspendLayout();
			// 
			// GridVisible
			// 
			this.GridVisible.Location = new System.Drawing.Point(8, 8);
			this.GridVisible.Name = "GridVisible";
			this.GridVisible.Size = new System.Drawing.Size(136, 20);
			this.GridVisible.TabIndex = 0;
			this.GridVisible.Text = "Show grid";
			this.GridVisible.CheckedChanged += new System.EventHandler(this.GridVisible_CheckedChanged);
			// 
			// GridAttached
			// 
			this.GridAttached.Location = new System.Drawing.Point(8, 28);
			this.GridAttached.Name = "GridAttached";
			this.GridAttached.Size = new System.Drawing.Size(136, 20);
			this.GridAttached.TabIndex = 1;
			this.GridAttached.Text = "Grid follows selection";
			this.GridAttached.CheckedChanged += new System.EventHandler(this.GridAttached_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 54);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 20);
			this.label1.Text = "Height:";
			// 
			// GridHeight
			// 
			this.GridHeight.DecimalPlaces = 1;
			this.GridHeight.Location = new System.Drawing.Point(72, 52);
			this.GridHeight.Maximum = new decimal(100000);
			this.GridHeight.Minimum = new decimal(-100000);
			this.GridHeight.Name = "GridHeight";
			this.GridHeight.Size = new System.Drawing.Size(64, 20);
			this.GridHeight.TabIndex = 2;
			this.GridHeight.ValueChanged += new System.EventHandler(this.GridHeight_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 78);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 20);
			this.label2.Text = "Spacing:";
			// 
			// GridSpacing
			// 
			this.GridSpacing.Increment = new decimal(10);
			this.GridSpacing.Location = new System.Drawing.Point(72, 76);
			this.GridSpacing.Maximum = new decimal(10000);
			this.GridSpacing.Minimum = new decimal(10);
			this.GridSpacing.Name = "GridSpacing";
			this.GridSpacing.Size = new System.Drawing.Size(64, 20);
			this.GridSpacing.TabIndex = 3;
			this.GridSpacing.Value = new decimal(100);
			this.GridSpacing.ValueChanged += new System.EventHandler(this.GridSpacing_ValueChanged);
			// 
			// Labels
			// 
			this.Labels.Location = new System.Drawing.Point(8, 104);
			this.Labels.Name = "Labels";
			this.Labels.Size = new System.Drawing.Size(136, 20);
			this.Labels.TabIndex = 4;
			this.Labels.Text = "Show labels";
			this.Labels.CheckedChanged += new System.EventHandler(this.Labels_CheckedChanged);
			// 
			// SkyDome
			// 
			this.SkyDome.Location = new System.Drawing.Point(8, 124);
			this.SkyDome.Name = "SkyDome";
			this.SkyDome.Size = new System.Drawing.Size(136, 20);
			this.SkyDome.TabIndex = 5;
			this.SkyDome.Text = "Render sky dome";
			this.SkyDome.CheckedChanged += new System.EventHandler(this.SkyDome_CheckedChanged);
			// 
			// Vegetation
			// 
			this.Vegetation.Location = new System.Drawing.Point(8, 144);
			this.Vegetation.Name = "Vegetation";
			this.Vegetation.Size = new System.Drawing.Size(136, 20);
			this.Vegetation.TabIndex = 6;
			this.Vegetation.Text = "Render vegetation";
			this.Vegetation.CheckedChanged += new System.EventHandler(this.Vegetation_CheckedChanged);
			// 
			// PlacementEditorSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(144, 172);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.GridVisible,
																		  this.GridAttached,
																		  this.label1,
																		  this.GridHeight,
																		  this.label2,
																		  this.GridSpacing,
																		  this.Labels,
																		  this.SkyDome,
																		  this.Vegetation});
			this.Name = "PlacementEditorSettings";
			this.Text = "Placement Settings";
			((System.ComponentModel.ISupportInitialize)(this.GridHeight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GridSpacing)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the grid's own height and spacing; raised by the grid whenever either is set.
		/// </summary>
		private void OnGridUpdated(object sender, EventArgs e)
		{
			// Assigning Value raises ValueChanged. The flag stops those handlers from writing the
			// same values back to the grid, whose setters raise this event again.
			m_bLoading = true;
			// A grid value outside a box's range (height ±100000, spacing 10 to 10000) makes this
			// assignment throw.
			GridHeight.Value = (decimal)m_kDocument.World.GridController.Height;
			GridSpacing.Value = (decimal)m_kDocument.World.GridController.GridSpacing;
			m_bLoading = false;
		}

		private void GridVisible_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				m_kDocument.World.GridController.Visible = GridVisible.Checked;
			}
		}

		private void GridAttached_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				m_kDocument.World.GridController.Attached = GridAttached.Checked;
			}
		}

		private void GridHeight_ValueChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				m_kDocument.World.GridController.Height = (float)GridHeight.Value;
			}
		}

		private void GridSpacing_ValueChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				m_kDocument.World.GridController.GridSpacing = (float)GridSpacing.Value;
			}
		}

		private void Labels_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				MainForm.theForm.PlacementView.HUDVisible = Labels.Checked;
				// The view is redrawn here so the labels appear or vanish at once.
				MainForm.theForm.PlacementView.Refresh();
			}
		}

		private void SkyDome_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				m_kDocument.World.RenderSkyDome = SkyDome.Checked;
				// Unlike the grid setters, this setting is followed by an explicit render of every
				// camera.
				m_kDocument.World.RenderAllCameras();
			}
		}

		private void Vegetation_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				// This is only reached when a terrain is present, since the Vegetation box is
				// disabled otherwise.
				m_kDocument.World.Terrain.RenderVegetation = Vegetation.Checked;
				m_kDocument.World.RenderAllCameras();
			}
		}
	}
}
