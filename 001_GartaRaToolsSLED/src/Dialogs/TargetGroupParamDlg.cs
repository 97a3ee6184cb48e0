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
	public class TargetGroupParamDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ComboBox GroupCombo;
		private GartaRa.Tools.SLED.Controls.Logic.TargetGroupControl MembersControl;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private TargetGroupParameter m_Parameter;

		private System.ComponentModel.Container components = null;

		public TargetGroupParamDlg()
		{
			InitializeComponent();
		}

		public TargetGroupParameter EditObject
		{
			set
			{
				m_Parameter = value;

				GroupCombo.Items.Clear();
				foreach (TargetGroup kGroup in MainForm.ActiveSLEDDoc.TargetGroups)
				{
					GroupCombo.Items.Add(kGroup);
				}
				GroupCombo.SelectedItem = m_Parameter.Value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaches the preview from the group's events.
				MembersControl.TargetGroup = null;
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.GroupCombo = new System.Windows.Forms.ComboBox();
			this.MembersControl = new GartaRa.Tools.SLED.Controls.Logic.TargetGroupControl();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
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
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 204);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 204);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// TargetGroupParamDlg
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 235);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.MembersControl,
																		  this.GroupCombo});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TargetGroupParamDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Target Group";
			this.ResumeLayout(false);
		}
		#endregion

		private void GroupCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MembersControl.TargetGroup = (TargetGroup)GroupCombo.SelectedItem;
		}

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// With nothing picked the parameter is left as it was.
			if (GroupCombo.SelectedItem == null)
			{
				DialogResult = DialogResult.Cancel;
				return;
			}

			m_Parameter.Value = (TargetGroup)GroupCombo.SelectedItem;
			DialogResult = DialogResult.OK;
		}
	}
}
