using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the priority of a sequence start node; a lower number is a higher priority. The
	/// sequence ID is not edited, as the exporter assigns it. One instance is shared by all such
	/// nodes.
	/// </summary>
	public class SequenceStartDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label PriorityLabel;
		private System.Windows.Forms.NumericUpDown PriorityUpDown;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private SequenceStartNode m_Node;

		private System.ComponentModel.Container components = null;

		public SequenceStartDlg()
		{
			InitializeComponent();
		}

		public SequenceStartNode EditObject
		{
			set
			{
				m_Node = value;
				PriorityUpDown.Value = m_Node.Priority;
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
			this.PriorityLabel = new System.Windows.Forms.Label();
			this.PriorityUpDown = new System.Windows.Forms.NumericUpDown();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.PriorityUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// PriorityLabel
			// 
			this.PriorityLabel.Location = new System.Drawing.Point(8, 10);
			this.PriorityLabel.Name = "PriorityLabel";
			this.PriorityLabel.Size = new System.Drawing.Size(100, 16);
			this.PriorityLabel.TabIndex = 0;
			this.PriorityLabel.Text = "Priority";
			// 
			// PriorityUpDown
			// 
			this.PriorityUpDown.Location = new System.Drawing.Point(112, 8);
			this.PriorityUpDown.Maximum = new System.Decimal(int.MaxValue);
			this.PriorityUpDown.Name = "PriorityUpDown";
			this.PriorityUpDown.Size = new System.Drawing.Size(88, 20);
			this.PriorityUpDown.TabIndex = 1;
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
			// SequenceStartDlg
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(208, 71);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.PriorityUpDown,
																		  this.PriorityLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SequenceStartDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Sequence Start";
			((System.ComponentModel.ISupportInitialize)(this.PriorityUpDown)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			m_Node.Priority = (int)PriorityUpDown.Value;
			DialogResult = DialogResult.OK;
		}
	}
}
