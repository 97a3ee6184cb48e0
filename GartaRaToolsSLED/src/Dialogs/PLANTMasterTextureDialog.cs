/*
 * Lets the user type or browse for a texture name for a plant, writing it to the plant only when
 * OK is pressed. The text box starts with the plant's current name, and the browse button replaces
 * the box's text with the picked file's name. OK then assigns the box's text to the plant and
 * closes with an OK result.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Sets a plant's master texture. The plant's setter cuts a picked path down to the bare file
	/// name and sends it to the renderer; Cancel leaves the plant untouched.
	/// </summary>
	public class PLANTMasterTextureDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// The plant being edited; it is written only in ButtonOk_Click.
		/// </summary>
		private PLANTPlant m_kPlant;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox TextureTB;
		private System.Windows.Forms.Button ButtonBrowse;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private System.ComponentModel.Container components = null;

		public PLANTMasterTextureDialog(PLANTPlant kPlant)
		{
			InitializeComponent();
			m_kPlant = kPlant;
			TextureTB.Text = m_kPlant.MasterTextureName;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.TextureTB = new System.Windows.Forms.TextBox();
			this.ButtonBrowse = new System.Windows.Forms.Button();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(56, 23);
			this.label1.Text = "Texture:";
			// 
			// TextureTB
			// 
			this.TextureTB.Location = new System.Drawing.Point(64, 8);
			this.TextureTB.Name = "TextureTB";
			this.TextureTB.Size = new System.Drawing.Size(192, 20);
			this.TextureTB.TabIndex = 0;
			this.TextureTB.Text = "";
			// 
			// ButtonBrowse
			// 
			this.ButtonBrowse.Location = new System.Drawing.Point(264, 7);
			this.ButtonBrowse.Name = "ButtonBrowse";
			this.ButtonBrowse.Size = new System.Drawing.Size(24, 23);
			this.ButtonBrowse.TabIndex = 1;
			this.ButtonBrowse.Text = "...";
			this.ButtonBrowse.Click += new System.EventHandler(this.ButtonBrowse_Click);
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 40);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 40);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// PLANTMasterTextureDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 71);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.TextureTB,
																		  this.ButtonBrowse,
																		  this.ButtonOk,
																		  this.ButtonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PLANTMasterTextureDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Master Texture";
			this.ResumeLayout(false);

		}
		#endregion

		private void ButtonBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "All files(*.*)|*.*";

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				// Only the file name is kept; the plant's setter then drops the extension.
				TextureTB.Text = System.IO.Path.GetFileName(dlg.FileName);
			}
		}

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// Whatever the box holds, whether typed or picked, goes to the plant's setter
			// unchanged, even when it is empty.
			m_kPlant.MasterTextureName = TextureTB.Text;

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
