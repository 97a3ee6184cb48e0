/*
 * Lets a target group parameter point at one of the groups in the active document. Setting
 * EditObject refills the drop-down from the document and selects the parameter's current group.
 * Each change of selection hands the picked group to the read-only members control. StoreValue
 * writes the pick back only when there is one.
 */
using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Controls.Logic;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Picks one of the active document's target groups, showing the members of the one picked
	/// and their priorities without letting them be edited.
	/// </summary>
	public class TargetGroupParamDlg : OkCancelDlgBase
	{
		private System.Windows.Forms.ComboBox GroupCombo;
		private GartaRa.Tools.SLED.Controls.Logic.TargetGroupControl MembersControl;

		private TargetGroupParameter m_Parameter;

		public TargetGroupParamDlg() : base(new System.Drawing.Size(296, 235))
		{
			InitializeComponent();
		}

		public TargetGroupParameter EditObject
		{
			set
			{
				m_Parameter = value;

				// The list is cleared first so that reusing the dialog does not list the groups
				// twice.
				GroupCombo.Items.Clear();
				foreach (TargetGroup kGroup in MainForm.ActiveSLEDDoc.TargetGroups)
				{
					GroupCombo.Items.Add(kGroup);
				}
				// If the current value is not among the document's groups, nothing is selected,
				// and StoreValue later returns Cancel.
				GroupCombo.SelectedItem = m_Parameter.Value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaches the preview from the group's events.
				MembersControl.TargetGroup = null;
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.GroupCombo = new System.Windows.Forms.ComboBox();
			this.MembersControl = new GartaRa.Tools.SLED.Controls.Logic.TargetGroupControl();
			this.SuspendLayout();
			// 
			// GroupCombo
			// 
			this.GroupCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.GroupCombo.Location = new System.Drawing.Point(8, 8);
			this.GroupCombo.Name = "GroupCombo";
			this.GroupCombo.Size = new System.Drawing.Size(280, 21);
			this.GroupCombo.TabIndex = 0;
			this.GroupCombo.SelectedIndexChanged += new System.EventHandler(this.GroupCombo_SelectedIndexChanged);
			// 
			// MembersControl
			// 
			this.MembersControl.Location = new System.Drawing.Point(8, 36);
			this.MembersControl.Name = "MembersControl";
			this.MembersControl.ReadOnly = true;
			this.MembersControl.Size = new System.Drawing.Size(280, 160);
			this.MembersControl.TabIndex = 1;
			// 
			// TargetGroupParamDlg
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.MembersControl,
																		  this.GroupCombo});
			this.Name = "TargetGroupParamDlg";
			this.Text = "Select Target Group";
			this.ResumeLayout(false);
		}
		#endregion

		private void GroupCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MembersControl.TargetGroup = (TargetGroup)GroupCombo.SelectedItem;
		}

		protected override DialogResult StoreValue()
		{
			// With nothing picked the parameter is left as it was.
			if (GroupCombo.SelectedItem == null)
			{
				return DialogResult.Cancel;
			}

			m_Parameter.Value = (TargetGroup)GroupCombo.SelectedItem;
			return DialogResult.OK;
		}
	}
}
