/*
 * Modal prompt for one non-empty string: the caller seeds Value, shows the form, and reads Value
 * back after OK. Cancel closes through the button's DialogResult, while OK goes through
 * ButtonOk_Click, which checks the text first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Asks for a name. Value is written only by OK, so after Cancel it still holds what the
	/// caller put in.
	/// </summary>
	public class NameDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox NameTB;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private string m_sValue;

		private System.ComponentModel.Container components = null;

		public NameDialog(string sTitle)
		{
			InitializeComponent();

			Text = sTitle;
		}

		public string Value
		{
			get { return m_sValue; }
			set
			{
				m_sValue = value;
				// Seeding the text box too means the prompt opens showing the current name.
				NameTB.Text = value;
			}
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
			this.NameTB = new System.Windows.Forms.TextBox();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// NameTB
			// 
			this.NameTB.Location = new System.Drawing.Point(8, 8);
			this.NameTB.Name = "NameTB";
			this.NameTB.Size = new System.Drawing.Size(280, 20);
			this.NameTB.TabIndex = 0;
			this.NameTB.Text = "";
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 40);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 1;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 40);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 2;
			this.ButtonCancel.Text = "Cancel";
			// 
			// NameDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 71);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.NameTB});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NameDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// An empty box keeps the dialog open with no result set, and Enter lands here too
			// through AcceptButton.
			if (NameTB.Text.Length == 0)
			{
				MessageBox.Show(this, "Please provide a name.", "Error");
				return;
			}

			m_sValue = NameTB.Text;
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
