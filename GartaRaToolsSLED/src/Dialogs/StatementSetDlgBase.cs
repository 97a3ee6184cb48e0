/*
 * Serves as a base for dialogs that edit statement lists. A subclass passes the available
 * templates to the protected constructor and then sets StatementList to the node's list. Picking a
 * template shows its description. Add, or a double-click on the list, creates an instance of the
 * picked template and appends it through IList, and the list control then shows it. OK only sets
 * the result, and subclasses can extend this by overriding ButtonOk_Click.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Base of the dialogs that edit a node's list of statements: the templates to add from, the
	/// picked template's description, and the node's list. Edits go straight into the list, and
	/// parameter links open their own dialogs.
	/// </summary>
	public class StatementSetDlgBase : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox TemplateList;
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.Button ButtonAdd;
		private GartaRa.Tools.SLED.Controls.StatementListControl StatementsControl;
		private System.Windows.Forms.Button ButtonOk;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Offers the given templates, leaving out hidden and deprecated ones, and those for
		/// advanced mode only unless it is on.
		/// </summary>
		protected StatementSetDlgBase(IEnumerable kTemplates)
		{
			InitializeComponent();

			foreach (StatementTemplate kTemplate in kTemplates)
			{
				if (kTemplate.Hidden || kTemplate.Deprecated || (kTemplate.AdvancedOnly && !Settings.AdvancedMode))
				{
					continue;
				}
				TemplateList.Items.Add(kTemplate);
			}
		}

		/// <summary>
		/// The node's list that is shown and added to.
		/// </summary>
		protected StatementListBase StatementList
		{
			// This must be set before Add is used, since ButtonAdd_Click adds to whatever list the
			// control currently holds.
			set { StatementsControl.StatementList = value; }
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
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.ButtonAdd = new System.Windows.Forms.Button();
			this.StatementsControl = new GartaRa.Tools.SLED.Controls.StatementListControl();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// TemplateList
			// 
			this.TemplateList.DisplayMember = "FullName";
			this.TemplateList.Location = new System.Drawing.Point(8, 8);
			this.TemplateList.Name = "TemplateList";
			this.TemplateList.Size = new System.Drawing.Size(280, 212);
			this.TemplateList.TabIndex = 0;
			this.TemplateList.DoubleClick += new System.EventHandler(this.ButtonAdd_Click);
			this.TemplateList.SelectedIndexChanged += new System.EventHandler(this.TemplateList_SelectedIndexChanged);
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.Location = new System.Drawing.Point(296, 8);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(272, 180);
			this.DescriptionLabel.TabIndex = 1;
			// 
			// ButtonAdd
			// 
			this.ButtonAdd.Location = new System.Drawing.Point(296, 196);
			this.ButtonAdd.Name = "ButtonAdd";
			this.ButtonAdd.TabIndex = 2;
			this.ButtonAdd.Text = "Add";
			this.ButtonAdd.Click += new System.EventHandler(this.ButtonAdd_Click);
			// 
			// StatementsControl
			// 
			this.StatementsControl.Location = new System.Drawing.Point(8, 228);
			this.StatementsControl.Name = "StatementsControl";
			this.StatementsControl.Size = new System.Drawing.Size(560, 176);
			this.StatementsControl.StatementList = null;
			this.StatementsControl.TabIndex = 3;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(493, 412);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 4;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// StatementSetDlgBase
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 443);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonOk,
																		  this.StatementsControl,
																		  this.ButtonAdd,
																		  this.DescriptionLabel,
																		  this.TemplateList});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		private void TemplateList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			StatementTemplate kTemplate = (StatementTemplate)TemplateList.SelectedItem;
			// When the selection is cleared, the last description stays on screen.
			if (kTemplate != null)
			{
				DescriptionLabel.Text = kTemplate.Description;
			}
		}

		private void ButtonAdd_Click(object sender, System.EventArgs e)
		{
			// A double-click on an empty part of the list leaves no selection, so nothing is
			// added.
			StatementTemplate kTemplate = (StatementTemplate)TemplateList.SelectedItem;
			if (kTemplate != null)
			{
				((IList)StatementsControl.StatementList).Add(kTemplate.CreateInstance());
			}
		}

		/// <summary>
		/// Closes the dialog; the statements are already in the node's list.
		/// </summary>
		protected virtual void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult on a modal form also closes it.
			DialogResult = DialogResult.OK;
		}
	}
}
