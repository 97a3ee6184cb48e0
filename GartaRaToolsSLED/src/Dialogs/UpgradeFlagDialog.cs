/*
 * Lets the user edit an integer of upgrade bits as a check list. The constructor lists every
 * UpgradeFlags value except NONE and checks each one whose bit is set in the incoming integer. The
 * OK handler rebuilds the integer from the checked items and then closes the dialog. Callers read
 * UpgradeFlag after ShowDialog, and after Cancel it still holds the value that was passed in.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// One check box per upgrade bit. OK ORs the checked bits into UpgradeFlag.
	/// </summary>
	public class UpgradeFlagDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckedListBox FlagList;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private int m_iFlag;

		private System.ComponentModel.Container components = null;

		public UpgradeFlagDialog(int iFlag)
		{
			InitializeComponent();

			m_iFlag = iFlag;
			foreach (UpgradeFlags eFlag in Enum.GetValues(typeof(UpgradeFlags)))
			{
				if (eFlag != UpgradeFlags.NONE)
				{
					FlagList.Items.Add(eFlag, (iFlag & (int)eFlag) != 0);
				}
			}
		}

		public int UpgradeFlag
		{
			get { return m_iFlag; }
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
			this.FlagList = new System.Windows.Forms.CheckedListBox();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// FlagList
			// 
			this.FlagList.CheckOnClick = true;
			this.FlagList.Location = new System.Drawing.Point(8, 8);
			this.FlagList.Name = "FlagList";
			this.FlagList.Size = new System.Drawing.Size(280, 289);
			this.FlagList.TabIndex = 0;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 304);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 1;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 304);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 2;
			this.ButtonCancel.Text = "Cancel";
			// 
			// UpgradeFlagDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 335);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.FlagList});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpgradeFlagDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Upgrade Flags";
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// OK starts from zero rather than from the incoming value, so unchecking an item
			// clears its bit; with A and C checked, the result is A | C.
			m_iFlag = 0;
			foreach (UpgradeFlags eFlag in FlagList.CheckedItems)
			{
				m_iFlag |= (int)eFlag;
			}

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
