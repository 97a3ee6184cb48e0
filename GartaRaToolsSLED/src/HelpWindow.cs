using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Window showing the quick tips.
	/// </summary>
	public class HelpWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RichTextBox HelpEdit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HelpWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, not from the finalizer.
			if( disposing )
			{
				if(components != null)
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
			this.HelpEdit = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// HelpEdit
			// 
			this.HelpEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.HelpEdit.Name = "HelpEdit";
			this.HelpEdit.ReadOnly = true;
			this.HelpEdit.Size = new System.Drawing.Size(608, 357);
			this.HelpEdit.TabIndex = 0;
			this.HelpEdit.Text = "richTextBox1";
			// 
			// HelpWindow
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(608, 357);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.HelpEdit});
			this.Name = "HelpWindow";
			this.Text = "Quick Tips";
			this.Load += new System.EventHandler(this.HelpWindow_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void OkButton_Click(object sender, System.EventArgs e)
		{
			this.Hide();
		}

		/// <summary>
		/// The main window keeps this one window and shows it again, so closing it only hides it.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		private void HelpWindow_Load(object sender, System.EventArgs e)
		{
			// The relative path resolves against the current directory. The file replaces the
			// placeholder text set in InitializeComponent, and a missing file throws from Load.
			HelpEdit.LoadFile("SLEDQuickTips.rtf");
		}
	}
}
