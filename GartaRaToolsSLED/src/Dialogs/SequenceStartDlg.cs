/*
 * Shows a sequence start node's priority in a number box and writes it back to the node when the
 * base dialog asks for the value to be stored.
 */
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
	public class SequenceStartDlg : OkCancelDlgBase
	{
		private System.Windows.Forms.Label PriorityLabel;
		private System.Windows.Forms.NumericUpDown PriorityUpDown;

		private SequenceStartNode m_Node;

		public SequenceStartDlg() : base(new System.Drawing.Size(208, 71))
		{
			InitializeComponent();
		}

		/// <summary>
		/// This must be set before the dialog is shown; each set replaces the node and reloads the
		/// box.
		/// </summary>
		public SequenceStartNode EditObject
		{
			set
			{
				m_Node = value;
				// The box accepts 0 to int.MaxValue, so a negative priority on the node makes this
				// assignment throw.
				PriorityUpDown.Value = m_Node.Priority;
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.PriorityLabel = new System.Windows.Forms.Label();
			this.PriorityUpDown = new System.Windows.Forms.NumericUpDown();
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
			// SequenceStartDlg
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.PriorityUpDown,
																		  this.PriorityLabel});
			this.Name = "SequenceStartDlg";
			this.Text = "Sequence Start";
			((System.ComponentModel.ISupportInitialize)(this.PriorityUpDown)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override DialogResult StoreValue()
		{
			m_Node.Priority = (int)TypedValue(PriorityUpDown);
			return DialogResult.OK;
		}
	}
}
