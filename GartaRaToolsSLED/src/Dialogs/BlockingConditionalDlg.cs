/*
 * Adds one check box to the condition set dialog for the node's AutoReenable flag. The EditObject
 * setter loads the box after the base has taken the node, and the box's change handler writes the
 * value straight back.
 */
using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// The condition dialog of blocking conditional nodes, which also sets whether the node
	/// re-enables itself once the logic after it is done.
	/// </summary>
	public class BlockingConditionalDlg : ConditionSetDlg
	{
		private System.Windows.Forms.CheckBox AutoReenableCB;

		private System.ComponentModel.Container components = null;

		public BlockingConditionalDlg()
		{
			InitializeComponent();
		}

		public override BaseConditionalNode EditObject
		{
			get { return base.EditObject; }
			set
			{
				base.EditObject = value;
				// The node must be a BlockingConditionalNode or the cast throws. When this changes
				// Checked, the handler runs and writes the same value back to the node the base
				// has just stored, which is why the base setter goes first.
				AutoReenableCB.Checked = ((BlockingConditionalNode)value).AutoReenable;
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
			this.AutoReenableCB = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// AutoReenableCB
			// 
			this.AutoReenableCB.Location = new System.Drawing.Point(8, 412);
			this.AutoReenableCB.Name = "AutoReenableCB";
			this.AutoReenableCB.Size = new System.Drawing.Size(200, 24);
			this.AutoReenableCB.TabIndex = 5;
			this.AutoReenableCB.Text = "Auto re-enable";
			this.AutoReenableCB.CheckedChanged += new System.EventHandler(this.AutoReenableCB_CheckedChanged);
			// 
			// BlockingConditionalDlg
			// 
			this.Controls.Add(this.AutoReenableCB);
			this.Name = "BlockingConditionalDlg";
			this.Text = "Blocking Conditional";
			this.ResumeLayout(false);
		}
		#endregion

		private void AutoReenableCB_CheckedChanged(object sender, System.EventArgs e)
		{
			// Written at once, like the conditions themselves.
			((BlockingConditionalNode)EditObject).AutoReenable = AutoReenableCB.Checked;
		}
	}
}
