using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the text of a string parameter; an empty text shows as "undefined".
	/// </summary>
	public class StringParamDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.TextBox ValueTB;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private StringParameter m_Parameter;

		private System.ComponentModel.Container components = null;

		public StringParamDlg()
		{
			InitializeComponent();
		}

		public StringParameter EditObject
		{
			set
			{
				m_Parameter = value;
				// The arguments of AI state machines have no template.
				if (m_Parameter.Template != null)
				{
					Text = m_Parameter.Template.Name;
					DescriptionLabel.Text = m_Parameter.Template.Description;
				}
				ValueTB.Text = m_Parameter.Value;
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
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.ValueTB = new System.Windows.Forms.TextBox();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.Location = new System.Drawing.Point(8, 8);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(280, 32);
			this.DescriptionLabel.TabIndex = 0;
			// 
			// ValueTB
			// 
			this.ValueTB.Location = new System.Drawing.Point(8, 44);
			this.ValueTB.Name = "ValueTB";
			this.ValueTB.Size = new System.Drawing.Size(280, 20);
			this.ValueTB.TabIndex = 1;
			this.ValueTB.Text = "";
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 76);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 76);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// StringParamDlg
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 107);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.ValueTB,
																		  this.DescriptionLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StringParamDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			m_Parameter.Value = ValueTB.Text;
			DialogResult = DialogResult.OK;
		}
	}
}
