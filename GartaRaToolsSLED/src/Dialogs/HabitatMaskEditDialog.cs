/*
 * Fills its controls from one texture mask, lets the user edit them, and copies them back in the
 * OK handler. Cancel leaves the mask untouched. The clamp list holds every ClampModes value, and
 * the mask stores the chosen mode as an integer. Choosing a file loads a preview bitmap that the
 * dialog owns. That bitmap is kept separate from the mask's texture, which the dialog never
 * disposes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits a texture mask's name, image file and clamp mode, the fields that the habitat
	/// preferences keep. The mask is written only when OK passes every check.
	/// </summary>
	public class HabitatMaskEditDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox NameTB;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox FilenameTB;
		private System.Windows.Forms.Button ButtonEditFilename;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox ClampModeCB;
		private System.Windows.Forms.PictureBox Preview;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private HabitatTextureMask m_kMask;

		private System.ComponentModel.Container components = null;

		public HabitatMaskEditDialog(HabitatTextureMask kMask)
		{
			InitializeComponent();

			m_kMask = kMask;

			foreach (ClampModes eMode in Enum.GetValues(typeof(ClampModes)))
			{
				// The enum values themselves are added, not strings, so SelectedItem can be cast
				// straight back to ClampModes in the OK handler.
				ClampModeCB.Items.Add(eMode);
			}

			NameTB.Text = m_kMask.Name;
			FilenameTB.Text = m_kMask.Filename;
			// The stored integer is cast to the enum so it matches one of the boxed items added
			// above.
			ClampModeCB.SelectedItem = (ClampModes)m_kMask.ClampMode;
			// The mask's own texture is shown first; the file handler below checks against it so
			// it is never disposed here.
			Preview.Image = m_kMask.Texture;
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
			this.NameTB = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.FilenameTB = new System.Windows.Forms.TextBox();
			this.ButtonEditFilename = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.ClampModeCB = new System.Windows.Forms.ComboBox();
			this.Preview = new System.Windows.Forms.PictureBox();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Name:";
			// 
			// NameTB
			// 
			this.NameTB.Location = new System.Drawing.Point(64, 8);
			this.NameTB.Name = "NameTB";
			this.NameTB.Size = new System.Drawing.Size(224, 20);
			this.NameTB.TabIndex = 1;
			this.NameTB.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 23);
			this.label2.TabIndex = 2;
			this.label2.Text = "Image:";
			// 
			// FilenameTB
			// 
			this.FilenameTB.Location = new System.Drawing.Point(64, 40);
			this.FilenameTB.Name = "FilenameTB";
			this.FilenameTB.Size = new System.Drawing.Size(192, 20);
			this.FilenameTB.TabIndex = 3;
			this.FilenameTB.Text = "";
			// 
			// ButtonEditFilename
			// 
			this.ButtonEditFilename.Location = new System.Drawing.Point(264, 40);
			this.ButtonEditFilename.Name = "ButtonEditFilename";
			this.ButtonEditFilename.Size = new System.Drawing.Size(24, 23);
			this.ButtonEditFilename.TabIndex = 4;
			this.ButtonEditFilename.Text = "...";
			this.ButtonEditFilename.Click += new System.EventHandler(this.ButtonEditFilename_Click);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 72);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 23);
			this.label3.TabIndex = 5;
			this.label3.Text = "Clamp:";
			// 
			// ClampModeCB
			// 
			this.ClampModeCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ClampModeCB.Location = new System.Drawing.Point(64, 72);
			this.ClampModeCB.Name = "ClampModeCB";
			this.ClampModeCB.Size = new System.Drawing.Size(120, 21);
			this.ClampModeCB.TabIndex = 6;
			// 
			// Preview
			// 
			this.Preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Preview.Location = new System.Drawing.Point(222, 72);
			this.Preview.Name = "Preview";
			this.Preview.Size = new System.Drawing.Size(66, 66);
			this.Preview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.Preview.TabIndex = 7;
			this.Preview.TabStop = false;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 148);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 8;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 148);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 9;
			this.ButtonCancel.Text = "Cancel";
			// 
			// HabitatMaskEditDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 179);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.Preview,
																		  this.ClampModeCB,
																		  this.label3,
																		  this.ButtonEditFilename,
																		  this.FilenameTB,
																		  this.label2,
																		  this.NameTB,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HabitatMaskEditDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Edit Texture Mask";
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonEditFilename_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "PNG Files(*.png)|*.png*;*.pna";

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				FilenameTB.Text = dlg.FileName;
				// A preview loaded here earlier is released; the mask's own texture is not ours.
				if (Preview.Image != null && Preview.Image != m_kMask.Texture)
				{
					Image kOldImage = Preview.Image;
					Preview.Image = null;
					kOldImage.Dispose();
				}
				// The preview is read from disk at once, while the mask's filename changes only on
				// OK.
				Preview.Image = new Bitmap(dlg.FileName);
			}
		}

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// Only an empty name is refused; a name made of spaces passes.
			if (NameTB.Text.Length == 0)
			{
				MessageBox.Show(this, "Please provide a name.", "Error");
				return;
			}

			// File.Exists also returns false for an empty or malformed path, so those cases get
			// this same message.
			if (!System.IO.File.Exists(FilenameTB.Text))
			{
				MessageBox.Show(this, "Please provide a valid filename.", "Error");
				return;
			}

			m_kMask.Name = NameTB.Text;
			m_kMask.Filename = FilenameTB.Text;
			// The mode goes back as its integer value, the inverse of the cast in the constructor.
			m_kMask.ClampMode = (int)(ClampModes)ClampModeCB.SelectedItem;

			// OK has no DialogResult of its own, so it is set here; this makes ShowDialog return
			// OK, while every failed check above leaves the form open.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
