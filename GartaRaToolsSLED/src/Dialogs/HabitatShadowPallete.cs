/*
 * A palette that follows the active document through the palette manager's document-changed event
 * and acts on that document's terrain. The buttons dereference the document and its terrain
 * without checks. The change handler turns the form on only when both exist, so the buttons never
 * run without them. Generate passes a copy of the selection with the size and alpha from the two
 * spinners; Remove goes object by object; Clear drops every shadow. Each action then re-renders
 * all cameras.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Bakes top-down shadow layers for the selected objects into the terrain, removes them, or
	/// clears them all. Disabled while the document has no terrain.
	/// </summary>
	public class HabitatShadowPallete : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown PixelSize;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown Alpha;
		private System.Windows.Forms.Button GenerateButton;
		private System.Windows.Forms.Button RemoveButton;
		private System.Windows.Forms.Button ClearButton;

		private SLEDDoc m_kDocument = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HabitatShadowPallete()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChanged);
			// No document is known until the first event arrives, so the buttons stay unusable
			// until then.
			Enabled = false;
		}

		private void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			m_kDocument = e.document;
			// A document whose world has no terrain leaves the form disabled, and it is enabled
			// only when a later document-changed event finds a terrain.
			Enabled = (m_kDocument != null && m_kDocument.World.Terrain != null);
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
			this.label1 = new System.Windows.Forms.Label();
			this.PixelSize = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.Alpha = new System.Windows.Forms.NumericUpDown();
			this.GenerateButton = new System.Windows.Forms.Button();
			this.RemoveButton = new System.Windows.Forms.Button();
			this.ClearButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.PixelSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.Alpha)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 20);
			this.label1.Text = "Size (px):";
			// 
			// PixelSize
			// 
			this.PixelSize.Location = new System.Drawing.Point(72, 8);
			this.PixelSize.Maximum = new decimal(4096);
			this.PixelSize.Minimum = new decimal(1);
			this.PixelSize.Name = "PixelSize";
			this.PixelSize.Size = new System.Drawing.Size(64, 20);
			this.PixelSize.TabIndex = 0;
			this.PixelSize.Value = new decimal(256);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 34);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(64, 20);
			this.label2.Text = "Alpha:";
			// 
			// Alpha
			// 
			this.Alpha.Location = new System.Drawing.Point(72, 32);
			this.Alpha.Maximum = new decimal(255);
			this.Alpha.Name = "Alpha";
			this.Alpha.Size = new System.Drawing.Size(64, 20);
			this.Alpha.TabIndex = 1;
			this.Alpha.Value = new decimal(128);
			// 
			// GenerateButton
			// 
			this.GenerateButton.Location = new System.Drawing.Point(8, 60);
			this.GenerateButton.Name = "GenerateButton";
			this.GenerateButton.Size = new System.Drawing.Size(128, 23);
			this.GenerateButton.TabIndex = 2;
			this.GenerateButton.Text = "Generate for selection";
			this.GenerateButton.Click += new System.EventHandler(this.GenerateButton_Click);
			// 
			// RemoveButton
			// 
			this.RemoveButton.Location = new System.Drawing.Point(8, 88);
			this.RemoveButton.Name = "RemoveButton";
			this.RemoveButton.Size = new System.Drawing.Size(128, 23);
			this.RemoveButton.TabIndex = 3;
			this.RemoveButton.Text = "Remove for selection";
			this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
			// 
			// ClearButton
			// 
			this.ClearButton.Location = new System.Drawing.Point(8, 116);
			this.ClearButton.Name = "ClearButton";
			this.ClearButton.Size = new System.Drawing.Size(128, 23);
			this.ClearButton.TabIndex = 4;
			this.ClearButton.Text = "Clear all";
			this.ClearButton.Click += new System.EventHandler(this.ClearButton_Click);
			// 
			// HabitatShadowPallete
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(144, 148);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.PixelSize,
																		  this.label2,
																		  this.Alpha,
																		  this.GenerateButton,
																		  this.RemoveButton,
																		  this.ClearButton});
			this.Name = "HabitatShadowPallete";
			this.Text = "Shadow Generator";
			((System.ComponentModel.ISupportInitialize)(this.PixelSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.Alpha)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// All selected objects share one new shadow; the terrain first drops any shadow they
		/// already have.
		/// </summary>
		private void GenerateButton_Click(object sender, System.EventArgs e)
		{
			GameWorld kWorld = m_kDocument.World;
			// With nothing selected, no shadow is made and nothing is re-rendered.
			if (kWorld.SelectedObjects.Count > 0)
			{
				// The spinners keep size between 1 and 4096 and alpha between 0 and 255, with 256
				// and 128 to start. The terrain is handed a copy instead of the live selection
				// collection.
				kWorld.Terrain.AddShadow(new ArrayList(kWorld.SelectedObjects), (int)PixelSize.Value, (int)Alpha.Value);
				kWorld.RenderAllCameras();
			}
		}

		/// <summary>
		/// Removes the whole shadow each selected object shares with others.
		/// </summary>
		private void RemoveButton_Click(object sender, System.EventArgs e)
		{
			GameWorld kWorld = m_kDocument.World;
			// With an empty selection the loop does nothing, but the cameras are still
			// re-rendered.
			foreach (GameObject o in kWorld.SelectedObjects)
			{
				kWorld.Terrain.RemoveShadow(o);
			}
			kWorld.RenderAllCameras();
		}

		private void ClearButton_Click(object sender, System.EventArgs e)
		{
			// Needs no selection and works on the terrain as a whole.
			m_kDocument.World.Terrain.ClearAllShadows();
			m_kDocument.World.RenderAllCameras();
		}
	}
}
