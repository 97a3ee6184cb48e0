/*
 * Edits a time delay node's delay. Setting EditObject loads the node's value into the spinner, and
 * StoreValue writes the spinner back to the node and reports OK.
 */
using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the delay of a time delay node, in whole seconds. One instance is shared by all
	/// such nodes.
	/// </summary>
	public class TimeDelayDlg : OkCancelDlgBase
	{
		private System.Windows.Forms.Label DelayLabel;
		private System.Windows.Forms.NumericUpDown DelayUpDown;

		private TimeDelayNode m_Node;

		public TimeDelayDlg() : base(new System.Drawing.Size(208, 71))
		{
			InitializeComponent();
		}

		public TimeDelayNode EditObject
		{
			set
			{
				m_Node = value;
				// Set EditObject before the dialog stores its value, since StoreValue writes
				// through m_Node.
				DelayUpDown.Value = m_Node.DelayLength;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.DelayLabel = new System.Windows.Forms.Label();
			this.DelayUpDown = new System.Windows.Forms.NumericUpDown();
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
			// TimeDelayDlg
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.DelayUpDown,
																		  this.DelayLabel});
			this.Name = "TimeDelayDlg";
			this.Text = "Time Delay";
			((System.ComponentModel.ISupportInitialize)(this.DelayUpDown)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override DialogResult StoreValue()
		{
			// The spinner's default minimum of 0 and its maximum of int.MaxValue keep the entered
			// value within int range.
			m_Node.DelayLength = (int)TypedValue(DelayUpDown);
			return DialogResult.OK;
		}
	}
}
