/*
 * Modal dialog that loads a brush's image path and X/Z world sizes into three text boxes, lets the
 * path be picked through a file dialog, and copies the edited values back only from the OK
 * handler. The constructor fills the boxes, so the brush must exist before the dialog is shown.
 * The caller checks DialogResult after ShowDialog and reads the same object through Brush. Enter
 * runs the OK checks and Escape acts as Cancel, because those buttons are the form's AcceptButton
 * and CancelButton.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the given brush's image path and world size. The brush is written only when OK passes
	/// every check.
	/// </summary>
	public class HabitatBrushEditDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button ButtonEditFilename;
		private System.Windows.Forms.TextBox WidthTB;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox HeightTB;
		private System.Windows.Forms.TextBox FilenameTB;

		/// <summary>
		/// Holds the object given to the constructor. OK sets its properties on this same
		/// reference, so the caller's brush sees the edits.
		/// </summary>
		private HabitatBrush m_kBrush;

		public HabitatBrush Brush
		{
			get
			{
				return m_kBrush;
			}
		}
		
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// b must be non-null, since its fields fill the text boxes here.
		/// </summary>
		public HabitatBrushEditDialog(HabitatBrush b)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_kBrush = b;

			FilenameTB.Text = m_kBrush.ImagePath;
			// WorldSizeX goes to the Width box and WorldSizeZ goes to the Height box, and OK
			// writes them back in that same pairing.
			WidthTB.Text = m_kBrush.WorldSizeX.ToString();
			HeightTB.Text = m_kBrush.WorldSizeZ.ToString();
	 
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.FilenameTB = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ButtonEditFilename = new System.Windows.Forms.Button();
			this.WidthTB = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.HeightTB = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(64, 72);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 0;
			this.ButtonOk.Text = "Ok";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(184, 72);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 1;
			this.ButtonCancel.Text = "Cancel";
			this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
			// 
			// FilenameTB
			// 
			this.FilenameTB.Location = new System.Drawing.Point(48, 8);
			this.FilenameTB.Name = "FilenameTB";
			this.FilenameTB.Size = new System.Drawing.Size(208, 20);
			this.FilenameTB.TabIndex = 2;
			this.FilenameTB.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "Image:";
			// 
			// ButtonEditFilename
			// 
			this.ButtonEditFilename.Location = new System.Drawing.Point(264, 8);
			this.ButtonEditFilename.Name = "ButtonEditFilename";
			this.ButtonEditFilename.Size = new System.Drawing.Size(24, 23);
			this.ButtonEditFilename.TabIndex = 4;
			this.ButtonEditFilename.Text = "...";
			this.ButtonEditFilename.Click += new System.EventHandler(this.ButtonEditFilename_Click);
			// 
			// WidthTB
			// 
			this.WidthTB.Location = new System.Drawing.Point(48, 40);
			this.WidthTB.Name = "WidthTB";
			this.WidthTB.Size = new System.Drawing.Size(88, 20);
			this.WidthTB.TabIndex = 5;
			this.WidthTB.Text = "";
			this.WidthTB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(40, 23);
			this.label2.TabIndex = 6;
			this.label2.Text = "Width:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(160, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 23);
			this.label3.TabIndex = 7;
			this.label3.Text = "Height:";
			// 
			// HeightTB
			// 
			this.HeightTB.Location = new System.Drawing.Point(200, 40);
			this.HeightTB.Name = "HeightTB";
			this.HeightTB.Size = new System.Drawing.Size(88, 20);
			this.HeightTB.TabIndex = 5;
			this.HeightTB.Text = "";
			this.HeightTB.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// HabitatBrushEditDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 101);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																	this.label3,
																																	this.label2,
																																	this.WidthTB,
																																	this.ButtonEditFilename,
																																	this.label1,
																																	this.FilenameTB,
																																	this.ButtonCancel,
																																	this.ButtonOk,
																																	this.HeightTB});
			this.Name = "HabitatBrushEditDialog";
			this.Text = "Edit Brush";
			this.ResumeLayout(false);
		}
		#endregion


		private void ButtonEditFilename_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "PNG Files(*.png)|*.png*;*.pna";

			// If the file dialog is cancelled, the path already in the text box is kept.
			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				FilenameTB.Text = dlg.FileName;
			}
		}

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// Verify Filename:
			if (FilenameTB.Text.Length == 0 ||
				!System.IO.File.Exists(FilenameTB.Text))
			{
				MessageBox.Show(this, "Please provide a valid filename.", "Error");
				return;
			}

			float fX = 0, fZ = 0;
			
			// Verify Width:
			try
			{
				// Parsing uses the current culture. Empty or non-numeric text throws
				// FormatException and shows the error.
				fX = float.Parse(WidthTB.Text);
			}
			catch (FormatException) { MessageBox.Show(this, "Please provide a valid width.", "Error"); return; }

			// Zero and negative sizes are rejected the same way as unparseable text.
			if (fX <= 0)
			{
				MessageBox.Show(this, "Please provide a valid width.", "Error");
				return;
			}
			
			// Verify Height:
			try
			{
				// Height is parsed only once width has passed, so a click shows at most one error
				// message.
				fZ = float.Parse(HeightTB.Text);
			}
			catch (FormatException) { MessageBox.Show(this, "Please provide a valid height.", "Error"); return; }

			if (fZ <= 0)
			{
				MessageBox.Show(this, "Please provide a valid height.", "Error");
				return;
			}

			// Reached only after all checks pass, so Cancel or a failed check leaves the brush
			// untouched.
			Brush.ImagePath = FilenameTB.Text;
			Brush.WorldSizeX = fX;
			Brush.WorldSizeZ = fZ;

			// ButtonOk has no DialogResult of its own, so it is set here for the caller of
			// ShowDialog.
			DialogResult = DialogResult.OK;
			Close();
		}

		private void ButtonCancel_Click(object sender, System.EventArgs e)
		{
			// Closing with Cancel ends ShowDialog without any write to the brush.
			DialogResult = DialogResult.Cancel;
			Close();
		}
	}
}
