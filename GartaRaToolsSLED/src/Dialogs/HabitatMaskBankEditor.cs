/*
 * Edits the binary mask of one painted layer: shows its ID, changes its transition bank, and
 * imports or exports the mask image. The mask ID and the terrain are the keys handed to the SLED
 * client for both transfers. Import and bank changes act on the mask or renderer as soon as they
 * happen, so Close commits nothing and only returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Works on the binary mask of a painted layer: imports or exports the mask image through the
	/// renderer and sets the transition bank. Every change takes effect at once.
	/// </summary>
	public class HabitatMaskBankEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label MaskIDLabel;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox BankTB;
		private System.Windows.Forms.Button ButtonBank;
		private System.Windows.Forms.Button ButtonImport;
		private System.Windows.Forms.Button ButtonExport;
		/// <summary>
		/// Has no click handler; its DialogResult of OK closes the form.
		/// </summary>
		private System.Windows.Forms.Button ButtonClose;

		private Terrain m_kTerrain;
		private HabitatBinaryMask m_kMask;

		private System.ComponentModel.Container components = null;

		public HabitatMaskBankEditor(Terrain kTerrain, HabitatLayer kLayer)
		{
			InitializeComponent();

			m_kTerrain = kTerrain;
			// The layer's mask must be a binary mask; any other kind makes this cast throw
			// InvalidCastException, and the form is never filled.
			m_kMask = (HabitatBinaryMask)kLayer.Mask;

			Text = kLayer.Name;
			MaskIDLabel.Text = m_kMask.MaskID.ToString();
			// Shows the derived name rather than a path; the box is read-only, so only the button
			// can change the bank.
			BankTB.Text = m_kMask.TransitionBankName;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.MaskIDLabel = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.BankTB = new System.Windows.Forms.TextBox();
			this.ButtonBank = new System.Windows.Forms.Button();
			this.ButtonImport = new System.Windows.Forms.Button();
			this.ButtonExport = new System.Windows.Forms.Button();
			this.ButtonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Mask ID:";
			// 
			// MaskIDLabel
			// 
			this.MaskIDLabel.Location = new System.Drawing.Point(104, 8);
			this.MaskIDLabel.Name = "MaskIDLabel";
			this.MaskIDLabel.Size = new System.Drawing.Size(64, 23);
			this.MaskIDLabel.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Transition bank:";
			// 
			// BankTB
			// 
			this.BankTB.Location = new System.Drawing.Point(104, 40);
			this.BankTB.Name = "BankTB";
			this.BankTB.ReadOnly = true;
			this.BankTB.Size = new System.Drawing.Size(152, 20);
			this.BankTB.TabIndex = 3;
			this.BankTB.Text = "";
			// 
			// ButtonBank
			// 
			this.ButtonBank.Location = new System.Drawing.Point(264, 40);
			this.ButtonBank.Name = "ButtonBank";
			this.ButtonBank.Size = new System.Drawing.Size(24, 23);
			this.ButtonBank.TabIndex = 4;
			this.ButtonBank.Text = "...";
			this.ButtonBank.Click += new System.EventHandler(this.ButtonBank_Click);
			// 
			// ButtonImport
			// 
			this.ButtonImport.Location = new System.Drawing.Point(8, 80);
			this.ButtonImport.Name = "ButtonImport";
			this.ButtonImport.Size = new System.Drawing.Size(88, 23);
			this.ButtonImport.TabIndex = 5;
			this.ButtonImport.Text = "Import...";
			this.ButtonImport.Click += new System.EventHandler(this.ButtonImport_Click);
			// 
			// ButtonExport
			// 
			this.ButtonExport.Location = new System.Drawing.Point(104, 80);
			this.ButtonExport.Name = "ButtonExport";
			this.ButtonExport.Size = new System.Drawing.Size(88, 23);
			this.ButtonExport.TabIndex = 6;
			this.ButtonExport.Text = "Export...";
			this.ButtonExport.Click += new System.EventHandler(this.ButtonExport_Click);
			// 
			// ButtonClose
			// 
			this.ButtonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ButtonClose.Location = new System.Drawing.Point(213, 80);
			this.ButtonClose.Name = "ButtonClose";
			this.ButtonClose.TabIndex = 7;
			this.ButtonClose.Text = "Close";
			// 
			// HabitatMaskBankEditor
			// 
			this.AcceptButton = this.ButtonClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonClose;
			this.ClientSize = new System.Drawing.Size(296, 111);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonClose,
																		  this.ButtonExport,
																		  this.ButtonImport,
																		  this.ButtonBank,
																		  this.BankTB,
																		  this.label2,
																		  this.MaskIDLabel,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HabitatMaskBankEditor";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The mask reduces the chosen file, under the textures folder, to the bank name and sends
		/// it to the renderer.
		/// </summary>
		private void ButtonBank_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "PNG Files(*.png)|*.png*;*.pna";

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				// Setting the full path is what changes the bank; the box then reads back the name
				// the mask derives from it.
				m_kMask.TransitionBankFilename = dlg.FileName;
				BankTB.Text = m_kMask.TransitionBankName;
			}
		}

		private void ButtonImport_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			// Import has no file filter, so any file the user picks is passed to the client.
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				TeslaClientSLED.SLEDInstance.BinaryMaskImport(m_kTerrain, dlg.FileName, m_kMask.MaskID);
				// Every camera is re-rendered so the imported mask shows; export changes nothing
				// on screen and renders nothing.
				m_kTerrain.World.RenderAllCameras();
			}
		}

		private void ButtonExport_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				TeslaClientSLED.SLEDInstance.BinaryMaskExport(m_kTerrain, dlg.FileName, m_kMask.MaskID);
			}
		}
	}
}
