/*
 * Keeps a lighting palette in step with the document the palette manager reports as current, and
 * sends every edit to the terrain, the world and the renderer at once. On each document change,
 * the palette stores the document, enables itself only if the world has terrain, and fills the
 * controls under the loading flag. Sun and sky edits go through Lighting_ValueChanged, which
 * rebuilds both colours and sends them. Cloud edits go through Cloud_ValueChanged, which writes
 * all three cloud values and then reloads the controls to show what the world kept.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the terrain's sun and sky light and the world's cloud layer. Disabled while the
	/// document has no terrain.
	/// </summary>
	public class TerrainLightingPallete : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button SunColor;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown SunIntensity;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown SunSize;
		private System.Windows.Forms.Button SkyColor;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown SkyIntensity;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown CloudStart;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown CloudEnd;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.NumericUpDown CloudThickness;

		private SLEDDoc m_kDocument = null;

		/// <summary>
		/// Set while the controls are filled from the document, so their change events write
		/// nothing back.
		/// </summary>
		private bool m_bLoading = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TerrainLightingPallete()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChanged);
			// The palette stays disabled until a document with terrain arrives.
			Enabled = false;
		}

		private void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			m_kDocument = e.document;
			// Disabling the whole form keeps its handlers, which assume a terrain exists, from
			// running.
			Enabled = (m_kDocument != null && m_kDocument.World.Terrain != null);
			if (Enabled)
			{
				LoadValues();
			}
		}

		/// <summary>
		/// Fills the controls from the terrain and the world.
		/// </summary>
		private void LoadValues()
		{
			Terrain kTerrain = m_kDocument.World.Terrain;

			m_bLoading = true;
			// Alpha is forced to 255 so the button shows an opaque colour; the terrain's own alpha
			// is restored on write-back.
			SunColor.BackColor = Color.FromArgb(255, kTerrain.SunColor);
			// A terrain value outside a box's range, such as an intensity above 2, makes this
			// assignment throw.
			SunIntensity.Value = (decimal)kTerrain.SunIntensity;
			SunSize.Value = (decimal)kTerrain.SunAngularSize;
			SkyColor.BackColor = Color.FromArgb(255, kTerrain.SkyColor);
			SkyIntensity.Value = (decimal)kTerrain.SkyIntensity;
			CloudStart.Value = (decimal)m_kDocument.World.CloudLayerStart;
			CloudEnd.Value = (decimal)m_kDocument.World.CloudLayerEnd;
			CloudThickness.Value = (decimal)m_kDocument.World.CloudThickness;
			m_bLoading = false;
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
			this.SunColor = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SunIntensity = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.SunSize = new System.Windows.Forms.NumericUpDown();
			this.SkyColor = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.SkyIntensity = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.CloudStart = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.CloudEnd = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.CloudThickness = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.SunIntensity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SunSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.SkyIntensity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CloudStart)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CloudEnd)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.CloudThickness)).BeginInit();
			this.SuspendLayout();
			// 
			// SunColor
			// 
			this.SunColor.Location = new System.Drawing.Point(8, 8);
			this.SunColor.Name = "SunColor";
			this.SunColor.Size = new System.Drawing.Size(88, 23);
			this.SunColor.TabIndex = 0;
			this.SunColor.Text = "Sun Color";
			this.SunColor.Click += new System.EventHandler(this.Color_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(104, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 20);
			this.label1.Text = "Intensity:";
			// 
			// SunIntensity
			// 
			this.SunIntensity.DecimalPlaces = 2;
			this.SunIntensity.Increment = new decimal(5, 0, 0, false, 2);
			this.SunIntensity.Location = new System.Drawing.Point(160, 10);
			this.SunIntensity.Maximum = new decimal(2);
			this.SunIntensity.Name = "SunIntensity";
			this.SunIntensity.Size = new System.Drawing.Size(64, 20);
			this.SunIntensity.TabIndex = 1;
			this.SunIntensity.ValueChanged += new System.EventHandler(this.Lighting_ValueChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(232, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 20);
			this.label2.Text = "Sun Size:";
			// 
			// SunSize
			// 
			this.SunSize.DecimalPlaces = 2;
			this.SunSize.Location = new System.Drawing.Point(288, 10);
			this.SunSize.Maximum = new decimal(180);
			this.SunSize.Name = "SunSize";
			this.SunSize.Size = new System.Drawing.Size(64, 20);
			this.SunSize.TabIndex = 2;
			this.SunSize.ValueChanged += new System.EventHandler(this.Lighting_ValueChanged);
			// 
			// SkyColor
			// 
			this.SkyColor.Location = new System.Drawing.Point(8, 36);
			this.SkyColor.Name = "SkyColor";
			this.SkyColor.Size = new System.Drawing.Size(88, 23);
			this.SkyColor.TabIndex = 3;
			this.SkyColor.Text = "Sky Color";
			this.SkyColor.Click += new System.EventHandler(this.Color_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(104, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 20);
			this.label3.Text = "Intensity:";
			// 
			// SkyIntensity
			// 
			this.SkyIntensity.DecimalPlaces = 2;
			this.SkyIntensity.Increment = new decimal(5, 0, 0, false, 2);
			this.SkyIntensity.Location = new System.Drawing.Point(160, 38);
			this.SkyIntensity.Maximum = new decimal(2);
			this.SkyIntensity.Name = "SkyIntensity";
			this.SkyIntensity.Size = new System.Drawing.Size(64, 20);
			this.SkyIntensity.TabIndex = 4;
			this.SkyIntensity.ValueChanged += new System.EventHandler(this.Lighting_ValueChanged);
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(376, 12);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(72, 20);
			this.label4.Text = "Cloud Start:";
			// 
			// CloudStart
			// 
			this.CloudStart.DecimalPlaces = 1;
			this.CloudStart.Increment = new decimal(50);
			this.CloudStart.Location = new System.Drawing.Point(448, 10);
			this.CloudStart.Maximum = new decimal(100000);
			this.CloudStart.Name = "CloudStart";
			this.CloudStart.Size = new System.Drawing.Size(72, 20);
			this.CloudStart.TabIndex = 5;
			this.CloudStart.ValueChanged += new System.EventHandler(this.Cloud_ValueChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(528, 12);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(64, 20);
			this.label5.Text = "Cloud End:";
			// 
			// CloudEnd
			// 
			this.CloudEnd.DecimalPlaces = 1;
			this.CloudEnd.Increment = new decimal(50);
			this.CloudEnd.Location = new System.Drawing.Point(592, 10);
			this.CloudEnd.Maximum = new decimal(100000);
			this.CloudEnd.Name = "CloudEnd";
			this.CloudEnd.Size = new System.Drawing.Size(72, 20);
			this.CloudEnd.TabIndex = 6;
			this.CloudEnd.ValueChanged += new System.EventHandler(this.Cloud_ValueChanged);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(376, 40);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(72, 20);
			this.label6.Text = "Thickness:";
			// 
			// CloudThickness
			// 
			this.CloudThickness.DecimalPlaces = 2;
			this.CloudThickness.Increment = new decimal(5, 0, 0, false, 2);
			this.CloudThickness.Location = new System.Drawing.Point(448, 38);
			this.CloudThickness.Maximum = new decimal(1);
			this.CloudThickness.Name = "CloudThickness";
			this.CloudThickness.Size = new System.Drawing.Size(72, 20);
			this.CloudThickness.TabIndex = 7;
			this.CloudThickness.ValueChanged += new System.EventHandler(this.Cloud_ValueChanged);
			// 
			// TerrainLightingPallete
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(672, 66);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.SunColor,
																		  this.label1,
																		  this.SunIntensity,
																		  this.label2,
																		  this.SunSize,
																		  this.SkyColor,
																		  this.label3,
																		  this.SkyIntensity,
																		  this.label4,
																		  this.CloudStart,
																		  this.label5,
																		  this.CloudEnd,
																		  this.label6,
																		  this.CloudThickness});
			this.Name = "TerrainLightingPallete";
			this.Text = "Terrain Lighting";
			((System.ComponentModel.ISupportInitialize)(this.SunIntensity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SunSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.SkyIntensity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CloudStart)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CloudEnd)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.CloudThickness)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The colour buttons show their colour; picking one applies it at once.
		/// </summary>
		private void Color_Click(object sender, System.EventArgs e)
		{
			// Both colour buttons share this handler, and the sender tells which one was clicked.
			Button kButton = (Button)sender;
			ColorDialog dlg = new ColorDialog();
			dlg.Color = kButton.BackColor;

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				kButton.BackColor = dlg.Color;
				Lighting_ValueChanged(sender, e);
			}
		}

		/// <summary>
		/// Writes the sun and sky to the terrain and mirrors the colours into the world as 0-1
		/// channels, as loading does. The colour setters send nothing, so both are sent here.
		/// Intensities stop at 2, since the colours sent are colour * intensity / 2 in 0-255.
		/// </summary>
		private void Lighting_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_bLoading)
			{
				return;
			}

			GameWorld kWorld = m_kDocument.World;
			Terrain kTerrain = kWorld.Terrain;

			kTerrain.SunIntensity = (float)SunIntensity.Value;
			// The alpha channel is kept as it was; the colour dialog only picks red, green and blue.
			kTerrain.SunColor = Color.FromArgb(kTerrain.SunColor.a, SunColor.BackColor);
			kTerrain.SunAngularSize = (float)SunSize.Value;
			kTerrain.SkyIntensity = (float)SkyIntensity.Value;
			kTerrain.SkyColor = Color.FromArgb(kTerrain.SkyColor.a, SkyColor.BackColor);

			kWorld.SunColor = (ColorSingle)(Color)kTerrain.SunColor;
			// 0.003921569 is 1/255, so a channel of 255 becomes 1.0 and a channel of 128 becomes
			// about 0.502.
			kWorld.SunColor *= 0.003921569f;
			kWorld.AmbientColor = (ColorSingle)(Color)kTerrain.SkyColor;
			kWorld.AmbientColor *= 0.003921569f;

			kTerrain.UpdateRemote();
			kWorld.UpdateRemote();
			// The cameras are redrawn only after both the terrain and the world have been sent.
			kWorld.RenderAllCameras();
		}

		/// <summary>
		/// The world's cloud setters send the change themselves but silently keep the old value
		/// when the new one is out of range (start must stay below end, thickness within 0-1), so
		/// the controls are read back afterwards.
		/// </summary>
		private void Cloud_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_bLoading)
			{
				return;
			}

			GameWorld kWorld = m_kDocument.World;
			// All three values are written on any change, in this order. For example, with start
			// 100 and end 200, typing 300 into start is refused because end is still 200, and
			// LoadValues puts 100 back; end has to be raised first.
			kWorld.CloudLayerStart = (float)CloudStart.Value;
			kWorld.CloudLayerEnd = (float)CloudEnd.Value;
			kWorld.CloudThickness = (float)CloudThickness.Value;
			// LoadValues sets the loading flag, so restoring the boxes does not re-enter this
			// handler.
			LoadValues();
			kWorld.RenderAllCameras();
		}
	}
}
