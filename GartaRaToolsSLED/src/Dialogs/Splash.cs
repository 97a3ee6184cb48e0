using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Borderless window shown while the application starts and while a document loads. It is
	/// built before App.Init, so it uses nothing from App.
	/// </summary>
	public class Splash : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelLoading;

		private System.ComponentModel.Container components = null;

		public Splash()
		{
			InitializeComponent();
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
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelLoading = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.Font = new System.Drawing.Font("Verdana", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelTitle.Location = new System.Drawing.Point(8, 40);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(384, 48);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "SLED";
			this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// labelLoading
			// 
			this.labelLoading.Location = new System.Drawing.Point(8, 112);
			this.labelLoading.Name = "labelLoading";
			this.labelLoading.Size = new System.Drawing.Size(384, 24);
			this.labelLoading.TabIndex = 1;
			this.labelLoading.Text = "Loading...";
			this.labelLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Splash
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(400, 160);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelLoading,
																		  this.labelTitle});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "Splash";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SLED";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The first Show comes before Application.Run, when no message loop would paint the
		/// window, so it paints itself whenever it becomes visible.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{
				Refresh();
			}
		}
	}
}
