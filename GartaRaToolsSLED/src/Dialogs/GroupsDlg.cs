/*
 * Shows the document's groups and lets the user change a group's kind (plain, AI or priority)
 * through a context menu on the group list. When the document changes, the group list is bound to
 * Document.Groups, and both lists are unbound when there is no document. Group creation and
 * deletion requested by the base class go through Document.Groups. A kind change builds a new
 * group under the same name, copies every member into it, and swaps it in for the original only if
 * every member is accepted.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs {
	public class GroupsDlg : GroupsDlgBase {
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ContextMenu GroupListContextMenu;
		private System.Windows.Forms.MenuItem menuAIGroup;
		private System.Windows.Forms.MenuItem menuMoveIntoFormation;
		private System.Windows.Forms.MenuItem menuPriorityGroup;
		
		public GroupsDlg() {
			InitializeComponent();
			
			// The context menu is attached only to the group list, so each of its actions works on
			// the base class's ActiveGroup.
			GroupsList.ContextMenu = GroupListContextMenu;
			GroupMembers.BringToFront();
		}

		protected override void OnDocumentChanged() {
			if(Document != null) {
				GroupsList.DataProvider = Document.Groups;
			}
			else {
				// Without a document both lists are cleared, while with a document only the group
				// list is rebound here.
				GroupsList.DataProvider = null;
				GroupMembers.DataProvider = null;
			}
		}

		protected override ITraitHolder CreateGroup(string name) {
			ITraitHolder group = Document.Groups.CreateNewGroup(name);

			return group;
		}

		protected override void DeleteGroup(ITraitHolderProvider group) {
			Document.Groups.RemoveGroup((TraitHolderGroup)ActiveGroup);
		}

		#region " Windows Form Designer generated code "
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.GroupListContextMenu = new System.Windows.Forms.ContextMenu();
			this.menuAIGroup = new System.Windows.Forms.MenuItem();
			this.menuMoveIntoFormation = new System.Windows.Forms.MenuItem();
			this.menuPriorityGroup = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// GroupMembers
			// 
			this.GroupMembers.Location = new System.Drawing.Point(0, 0);
			this.GroupMembers.Size = new System.Drawing.Size(136, 467);
			this.GroupMembers.Visible = true;
			// 
			// GroupsList
			// 
			this.GroupsList.Visible = true;
			// 
			// GroupListContextMenu
			// 
			this.GroupListContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																								  this.menuAIGroup,
																								  this.menuPriorityGroup,
																								  this.menuMoveIntoFormation});
			this.GroupListContextMenu.Popup += new System.EventHandler(this.GroupListContextMenu_Popup);
			// 
			// menuAIGroup
			// 
			this.menuAIGroup.Index = 0;
			this.menuAIGroup.Text = "&AI Group";
			this.menuAIGroup.Click += new System.EventHandler(this.menuAIGroup_Click);
			// 
			// menuMoveIntoFormation
			// 
			this.menuMoveIntoFormation.Index = 2;
			this.menuMoveIntoFormation.Text = "&Move into Formation";
			this.menuMoveIntoFormation.Click += new System.EventHandler(this.menuMoveIntoFormation_Click);
			// 
			// menuPriorityGroup
			// 
			this.menuPriorityGroup.Index = 1;
			this.menuPriorityGroup.Text = "&Priority Group";
			this.menuPriorityGroup.Click += new System.EventHandler(this.menuPriorityGroup_Click);
			// 
			// GroupsDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(136, 467);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.GroupMembers});
			this.Name = "GroupsDlg";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Runs each time the menu opens. With no active group, the two kind items are disabled and
		/// the method returns before setting the check mark or the formation item. Formation is
		/// offered only for AI groups.
		/// </summary>
		private void GroupListContextMenu_Popup(object sender, System.EventArgs e) {
			if(ActiveGroup == null) {
				menuAIGroup.Enabled = false;
				menuPriorityGroup.Enabled = false;
				return;
			}
			menuAIGroup.Enabled = true;
			menuPriorityGroup.Enabled = true;
			menuAIGroup.Checked = ActiveGroup is AIGroup;

			menuMoveIntoFormation.Enabled = ActiveGroup is AIGroup;
		}

		private void menuAIGroup_Click(object sender, System.EventArgs e) {
			// Toggles the kind: an AIGroup becomes a plain group, and any other group becomes an
			// AIGroup.
			TraitHolderGroup originalGroup = (TraitHolderGroup)ActiveGroup;
			TraitHolderGroup newTraitHolderGroup = null;

			if(originalGroup is AIGroup) {
				newTraitHolderGroup = Document.Groups.CreateNewGroup(originalGroup.Name);
			}
			else {
				newTraitHolderGroup = Document.Groups.CreateNewAIGroup(originalGroup.Name);
			}

			// The copy is all-or-nothing. The first member the new group rejects stops the loop,
			// and later members are not tried.
			bool isOK = true;
			foreach(ITraitHolder holder in originalGroup) {
				if(!newTraitHolderGroup.CanAccept(holder)) {
					isOK = false;
					break;
				}

				newTraitHolderGroup.Add(holder);
			}

			if(isOK) {
				// References are redirected before the original is removed from the collection.
				Document.ReplaceReferencesTo(originalGroup, newTraitHolderGroup);
				Document.Groups.RemoveGroup(originalGroup);
				// The name is reassigned only after the original has left the collection.
				newTraitHolderGroup.Name = originalGroup.Name;
			}
			else {
				// On rejection, the partly filled new group is removed and the original group
				// stays in the collection.
				Document.Groups.RemoveGroup(newTraitHolderGroup);
				MessageBox.Show("Could not convert group type");
			}
		}

		private void menuMoveIntoFormation_Click(object sender, System.EventArgs e) {
			// Returns without action for anything but an AIGroup, including when there is no
			// active group.
			if(!(ActiveGroup is AIGroup)) return;

			AIGroup group = (AIGroup)ActiveGroup;

			group.ArrangeIntoFormation();
		}

		private void menuPriorityGroup_Click(object sender, System.EventArgs e) {
			TraitHolderGroup originalGroup = (TraitHolderGroup)ActiveGroup;
			TraitHolderGroup newTraitHolderGroup = null;

			// An AI group keeps its type and only gains priority 1; any other group becomes a
			// PriorityGroup (priority 1). Members must pass the same acceptance check as a type change.
			if(originalGroup is AIGroup) {
				newTraitHolderGroup = Document.Groups.CreateNewAIGroup(originalGroup.Name);
				newTraitHolderGroup.Priority = 1;
			}
			else {
				newTraitHolderGroup = Document.Groups.CreateNewPriorityGroup(originalGroup.Name);
			}

			// Uses the same acceptance loop and swap as menuAIGroup_Click, so a failed check
			// leaves the original group in place.
			bool isOK = true;
			foreach(ITraitHolder holder in originalGroup) {
				if(!newTraitHolderGroup.CanAccept(holder)) {
					isOK = false;
					break;
				}

				newTraitHolderGroup.Add(holder);
			}

			if(isOK) {
				Document.ReplaceReferencesTo(originalGroup, newTraitHolderGroup);
				Document.Groups.RemoveGroup(originalGroup);
				newTraitHolderGroup.Name = originalGroup.Name;
			}
			else {
				Document.Groups.RemoveGroup(newTraitHolderGroup);
				MessageBox.Show("Could not convert group type");
			}
		}
	}
}
