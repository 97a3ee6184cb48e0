/*
 * Shows an image in a window whose picture box and form grow to fit the image. The constructor
 * builds the controls first, then resizes around the image's width and height, and the Ok button
 * closes the window.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace GartaRa.Tools.SLED.Dialogs
{
	public class TexturePreview : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		public TexturePreview(Image kImage)
		{
			InitializeComponent();

			TexturePreviewPB.Image = kImage;
			// Sizes only grow, never shrink. A 300x100 image widens the 128-pixel box and the form
			// by 172; the height stays 128 and the image is centred.
			if (kImage.Width > TexturePreviewPB.Width)
			{
				int iDiff = kImage.Width - TexturePreviewPB.Width;
				TexturePreviewPB.Width += iDiff;
				this.Width += iDiff;
			}
			if (kImage.Height > TexturePreviewPB.Height)
			{
				int iDiff = kImage.Height - TexturePreviewPB.Height;
				TexturePreviewPB.Height += iDiff;
				// The Ok button is anchored to the bottom, so it moves down with the taller form.
				this.Height += iDiff;
			}

			// The caption shows the image's own size, not the box size.
			this.Text = "Preview - " + kImage.Width + "x" + kImage.Height;
		}

		#region Windows Form Designer generated code
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.PictureBox TexturePreviewPB;
	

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
		private void InitializeComponent()
		{
			this.buttonOk = new System.Windows.Forms.Button();
			this.TexturePreviewPB = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.buttonOk.Location = new System.Drawing.Point(48, 136);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "Ok";
			this.buttonOk.Size = new System.Drawing.Size(32, 23);
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// TexturePreviewPB
			// 
			this.TexturePreviewPB.BorderStyle = BorderStyle.FixedSingle;
			this.TexturePreviewPB.Name = "TexturePreviewPB";
			this.TexturePreviewPB.Size = new System.Drawing.Size(128, 128);
			this.TexturePreviewPB.SizeMode = PictureBoxSizeMode.CenterImage;
			this.TexturePreviewPB.TabIndex = 1;
			this.TexturePreviewPB.TabStop = false;
			// 
			// TexturePreview
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(128, 165);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.TexturePreviewPB,
																		  this.buttonOk});
			this.Text = "Preview";
			this.Name = "TexturePreview";
			this.ResumeLayout(false);
		}

		#endregion

		private void buttonOk_Click(object sender, EventArgs e)
		{
			this.Close();
		}

	}
}
