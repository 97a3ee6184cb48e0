using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the delay of a time delay node, in whole seconds. One instance is shared by all
	/// such nodes.
	/// </summary>
	public class TimeDelayDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label DelayLabel;
		private System.Windows.Forms.NumericUpDown DelayUpDown;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private TimeDelayNode m_Node;

		private System.ComponentModel.Container components = null;

		public TimeDelayDlg()
		{
			InitializeComponent();
		}

		public TimeDelayNode EditObject
		{
			set
			{
				m_Node = value;
				DelayUpDown.Value = m_Node.DelayLength;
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
			this.DelayLabel = new System.Windows.Forms.Label();
			this.DelayUpDown = new System.Windows.Forms.NumericUpDown();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.DelayUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// DelayLabel
			// 
			this.DelayLabel.Location = new System.Drawing.Point(8, 10);
			this.DelayLabel.Name = "DelayLabel";
			this.DelayLabel.Size = new System.Drawing.Size(100, 16);
			this.DelayLabel.TabIndex = 0;
			this.DelayLabel.Text = "Delay (seconds)";
			// 
			// DelayUpDown
			// 
			this.DelayUpDown.Location = new System.Drawing.Point(112, 8);
			this.DelayUpDown.Maximum = new System.Decimal(int.MaxValue);
			this.DelayUpDown.Name = "DelayUpDown";
			this.DelayUpDown.Size = new System.Drawing.Size(88, 20);
			this.DelayUpDown.TabIndex = 1;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(40, 40);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(125, 40);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// TimeDelayDlg
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(208, 71);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.DelayUpDown,
																		  this.DelayLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TimeDelayDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Time Delay";
			((System.ComponentModel.ISupportInitialize)(this.DelayUpDown)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			m_Node.DelayLength = (int)DelayUpDown.Value;
			DialogResult = DialogResult.OK;
		}
	}
}
