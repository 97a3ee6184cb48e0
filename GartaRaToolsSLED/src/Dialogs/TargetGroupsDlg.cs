/*
 * Binds the current document's target groups to a groups list, and shows the active group's
 * entries as rows with a name and a priority. On a document change the groups list takes the
 * document's target groups, and a null document clears both lists. The property-change
 * subscription follows the active group: it is detached before the group changes and attached
 * afterwards, so only the active group's entries refresh rows. Each row's Tag holds its
 * TargetGroupEntry, which is how rows are built and found again.
 */
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class TargetGroupsDlg : GroupsDlgBase
	{
		private System.Windows.Forms.ColumnHeader columnGroup;
		private System.Windows.Forms.ColumnHeader columnPriority;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// A single instance is built in the constructor and shared by the attach and detach steps
		/// for the active group's event.
		/// </summary>
		private TargetGroupEntryEventHandler PropertyChangedHandler = null;

		public TargetGroupsDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//This control doesn't work well from the designer
			GroupMembers.BringToFront();

			GroupMembers.ItemAdded += new ListViewItemEventHandler(GroupMembers_ItemAdded);
			PropertyChangedHandler = new TargetGroupEntryEventHandler(TargetGroup_TargetGroupEntryPropertiesChanged);
		}

		protected override void OnDocumentChanged()
		{
			if (Document != null)
			{
				GroupsList.DataProvider = Document.TargetGroups;
			}
			else
			{
				GroupsList.DataProvider = null;
				GroupMembers.DataProvider = null;
			}
		}

		/// <summary>
		/// This runs before ActiveGroup changes, so the handler is detached from the group that is
		/// being left.
		/// </summary>
		protected override void OnActiveGroupChanging()
		{
			// ActiveGroup must be null or a TargetGroup, or this cast throws.
			TargetGroup tg = (TargetGroup)ActiveGroup;
			if (tg != null)
				tg.TargetGroupEntryPropertiesChanged -= PropertyChangedHandler;
		}

		protected override void OnActiveGroupChanged()
		{
			TargetGroup tg = (TargetGroup)ActiveGroup;
			if (tg != null)
				tg.TargetGroupEntryPropertiesChanged += PropertyChangedHandler;
		}

		protected override ITraitHolder CreateGroup(string name)
		{
			TargetGroup tg = new TargetGroup();
			// The unique name comes from MainForm.ActiveSLEDDoc, not from Document.
			tg.Name = MainForm.ActiveSLEDDoc.GetUniqueName(name);
			Document.TargetGroups.Add(tg);

			return tg;
		}

		protected override void DeleteGroup(ITraitHolderProvider group)
		{
			Document.TargetGroups.Remove((TargetGroup)ActiveGroup);
		}

		protected override ITraitHolder CreateGroupMember(ITraitHolder th)
		{
			// A new member starts at priority 0.
			return new TargetGroupEntry(th, 0);
		}


		private void GroupMembers_ItemAdded(object sender, ListViewItemEventArgs e)
		{
			// The added row's Tag must hold a TargetGroupEntry.
			TargetGroupEntry tge = (TargetGroupEntry)e.lvi.Tag;
			UpdateItemLabels(tge, e.lvi);
		}

		private void TargetGroup_TargetGroupEntryPropertiesChanged(object sender, TargetGroupEntryEventArgs e)
		{
			// The row is found by the entry held in its tag, so a rename still finds it; a missing
			// row leaves no item to refresh here.
			ListViewItem lvi = null;
			foreach (ListViewItem item in GroupMembers.Items)
			{
				if (item.Tag == e.tge)
				{
					lvi = item;
					break;
				}
			}
			if (lvi == null)
				return;
			// UpdateItemLabels appends the priority sub-item, so without this clear each change
			// would add another column.
			lvi.SubItems.Clear();
			UpdateItemLabels(e.tge, lvi);
		}

		private void UpdateItemLabels(TargetGroupEntry tge, ListViewItem lvi)
		{
			// Text fills the Group column, and the sub-item added next fills Priority, so priority
			// 3 shows "3".
			lvi.Text = tge.Name;
			lvi.SubItems.Add(tge.Priority.ToString());
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The designer container is disposed only on an explicit dispose.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.columnGroup = new System.Windows.Forms.ColumnHeader();
			this.columnPriority = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// GroupMembers
			// 
			this.GroupMembers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.columnGroup,
																						   this.columnPriority});
			this.GroupMembers.Location = new System.Drawing.Point(0, 0);
			this.GroupMembers.Size = new System.Drawing.Size(136, 506);
			this.GroupMembers.View = System.Windows.Forms.View.Details;
			this.GroupMembers.Visible = true;
			// 
			// GroupsList
			// 
			this.GroupsList.Visible = true;
			// 
			// columnGroup
			// 
			this.columnGroup.Text = "Group";
			this.columnGroup.Width = 87;
			// 
			// columnPriority
			// 
			this.columnPriority.Text = "Priority";
			this.columnPriority.Width = 45;
			// 
			// TargetGroupsDlg
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(136, 506);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.GroupMembers});
			this.Name = "TargetGroupsDlg";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
