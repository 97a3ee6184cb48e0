/*
 * A modal picker for HabitatTemplate objects. The caller fills the list through
 * AddPotentialTemplate before showing the dialog, then reads SelectedTemplate once it returns OK.
 * Enter, the OK button and a double-click all run one handler, which refuses an empty selection.
 * Escape and Cancel close with DialogResult.Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Lets the user pick one of the templates added through AddPotentialTemplate. OK, or a
	/// double-click, needs a selection.
	/// </summary>
	public class HabitatTemplateSelectionDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox TemplateList;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private System.ComponentModel.Container components = null;

		public HabitatTemplateSelectionDialog()
		{
			InitializeComponent();
		}

		public void AddPotentialTemplate(HabitatTemplate kTemplate)
		{
			// The list shows each template by its ToString text.
			TemplateList.Items.Add(kTemplate);
		}

		public HabitatTemplate SelectedTemplate
		{
			// With nothing selected SelectedItem is null, so this returns null.
			get { return (HabitatTemplate)TemplateList.SelectedItem; }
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
			this.TemplateList = new System.Windows.Forms.ListBox();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// TemplateList
			// 
			this.TemplateList.Location = new System.Drawing.Point(8, 8);
			this.TemplateList.Name = "TemplateList";
			this.TemplateList.Size = new System.Drawing.Size(280, 186);
			this.TemplateList.TabIndex = 0;
			this.TemplateList.DoubleClick += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 200);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 1;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 200);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 2;
			this.ButtonCancel.Text = "Cancel";
			// 
			// HabitatTemplateSelectionDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 231);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.TemplateList});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "HabitatTemplateSelectionDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Select Habitat Template";
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			if (TemplateList.SelectedItem == null)
			{
				MessageBox.Show(this, "Please select a template.", "Error");
				return;
			}

			// OK is set only after a selection has been checked, so a caller that sees OK always
			// gets a template.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
