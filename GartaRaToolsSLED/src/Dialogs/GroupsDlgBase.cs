/*
 * A form lists groups in an upper pane and the members of the selected group in a lower pane, and
 * leaves creating, deleting and building members to derived dialogs through virtual hooks.
 * Selecting a row in GroupsList looks the group up by its displayed text and sets ActiveGroup,
 * which rebinds GroupMembers and runs the changing and changed hooks around the swap. The New
 * button, the Delete key and drag-and-drop onto the members list all act through ActiveGroup or
 * those hooks. Document follows the palette manager's document-changed event when a main form
 * exists.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Common;
using GartaRa.Tools.SLED.Widgets;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Summary description for GroupsDlgBase.
	/// </summary>
	public class GroupsDlgBase : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Panel TopPanel;
        private System.Windows.Forms.Panel AddGroupPanel;
        private System.Windows.Forms.Splitter DialogSplitter;

		private System.Windows.Forms.ColumnHeader NameColumn;
		private System.Windows.Forms.Button buttonCreateGroup;
		private System.Windows.Forms.TextBox textNewGroupName;
        protected GartaRa.Tools.SLED.Controls.TraitHolderListView GroupMembers;
		protected GartaRa.Tools.SLED.Controls.TraitHolderListView GroupsList;
	
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The subscription is made only when MainForm.theForm exists, so a form built without a
        /// main form never receives document updates.
        /// </summary>
        public GroupsDlgBase()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            if (MainForm.theForm != null)
            {
                MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(Document_DocumentChanged);
            }

        }

        private SLEDDoc m_Document = null;
        public SLEDDoc Document
        {
            get { return m_Document; }
            set {
                // Assigning the same document again does not call OnDocumentChanged.
                if (m_Document != value)
                {
                    m_Document = value;
                    OnDocumentChanged();
                }
            }
        }

        /// <summary>
        /// This goes through the Document setter, so an event carrying the current document causes
        /// no OnDocumentChanged call.
        /// </summary>
        void Document_DocumentChanged(object sender, PaletteManager.DocumentChangedEventArgs e)
        {
            Document = e.document;
        }

        protected virtual void OnActiveGroupChanging()
        {
        }

        protected virtual void OnActiveGroupChanged()
        {
        }

        private ITraitHolderGroup m_ActiveGroup = null;
        public ITraitHolderGroup ActiveGroup
        {
            get { return m_ActiveGroup; }
            set
            {
                if (m_ActiveGroup != value)
                {
                    // OnActiveGroupChanging still sees the old group in m_ActiveGroup, and
                    // OnActiveGroupChanged sees the new one with GroupMembers already bound to it.
                    OnActiveGroupChanging();
                    m_ActiveGroup = value;
                    GroupMembers.DataProvider = m_ActiveGroup;
                    OnActiveGroupChanged();
                }
            }
        }

        protected virtual void OnDocumentChanged()
        {
        }

        /// <summary>
        /// The base returns null, but buttonCreateGroup_Click reads Name from the result, so
        /// overrides are expected to return the created holder.
        /// </summary>
        protected virtual ITraitHolder CreateGroup(string name)
        {
            return null;
        }

        /// <summary>
        /// This is called with ActiveGroup when Delete is pressed in the groups list, and the base
        /// does nothing.
        /// </summary>
        protected virtual void DeleteGroup(ITraitHolderProvider group)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TopPanel = new System.Windows.Forms.Panel();
            this.GroupsList = new GartaRa.Tools.SLED.Controls.TraitHolderListView();
            this.NameColumn = new System.Windows.Forms.ColumnHeader();
            this.AddGroupPanel = new System.Windows.Forms.Panel();
            this.textNewGroupName = new System.Windows.Forms.TextBox();
            this.buttonCreateGroup = new System.Windows.Forms.Button();
            this.DialogSplitter = new System.Windows.Forms.Splitter();
            this.GroupMembers = new GartaRa.Tools.SLED.Controls.TraitHolderListView();
            this.TopPanel.SuspendLayout();
            this.AddGroupPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TopPanel
            // 
            this.TopPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                   this.GroupsList,
                                                                                   this.AddGroupPanel});
            this.TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TopPanel.Name = "TopPanel";
            this.TopPanel.Size = new System.Drawing.Size(136, 80);
            this.TopPanel.TabIndex = 2;
            // 
            // GroupsList
            // 
            this.GroupsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                         this.NameColumn});
            this.GroupsList.DataProvider = null;
            this.GroupsList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GroupsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.GroupsList.HideSelection = false;
            this.GroupsList.MultiSelect = false;
            this.GroupsList.Name = "GroupsList";
            this.GroupsList.Size = new System.Drawing.Size(136, 64);
            this.GroupsList.Sorting = System.Windows.Forms.SortOrder.Ascending;
            this.GroupsList.TabIndex = 3;
            this.GroupsList.View = System.Windows.Forms.View.Details;
            this.GroupsList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GroupsList_KeyDown);
            this.GroupsList.SizeChanged += new System.EventHandler(this.GroupsList_SizeChanged);
            this.GroupsList.SelectedIndexChanged += new System.EventHandler(this.GroupsList_SelectedIndexChanged);
            // 
            // NameColumn
            // 
            this.NameColumn.Text = "Name";
            this.NameColumn.Width = 129;
            // 
            // AddGroupPanel
            // 
            this.AddGroupPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                        this.textNewGroupName,
                                                                                        this.buttonCreateGroup});
            this.AddGroupPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.AddGroupPanel.Location = new System.Drawing.Point(0, 64);
            this.AddGroupPanel.Name = "AddGroupPanel";
            this.AddGroupPanel.Size = new System.Drawing.Size(136, 16);
            this.AddGroupPanel.TabIndex = 2;
            // 
            // textNewGroupName
            // 
            this.textNewGroupName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textNewGroupName.Name = "textNewGroupName";
            this.textNewGroupName.Size = new System.Drawing.Size(96, 20);
            this.textNewGroupName.TabIndex = 1;
            this.textNewGroupName.Text = "";
            // 
            // buttonCreateGroup
            // 
            this.buttonCreateGroup.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonCreateGroup.Location = new System.Drawing.Point(96, 0);
            this.buttonCreateGroup.Name = "buttonCreateGroup";
            this.buttonCreateGroup.Size = new System.Drawing.Size(40, 16);
            this.buttonCreateGroup.TabIndex = 0;
            this.buttonCreateGroup.Text = "New";
            this.buttonCreateGroup.Click += new System.EventHandler(this.buttonCreateGroup_Click);
            // 
            // DialogSplitter
            // 
            this.DialogSplitter.Dock = System.Windows.Forms.DockStyle.Top;
            this.DialogSplitter.Location = new System.Drawing.Point(0, 80);
            this.DialogSplitter.Name = "DialogSplitter";
            this.DialogSplitter.Size = new System.Drawing.Size(136, 3);
            this.DialogSplitter.TabIndex = 3;
            this.DialogSplitter.TabStop = false;
            // 
            // GroupMembers
            // 
            this.GroupMembers.AllowDrop = true;
            this.GroupMembers.DataProvider = null;
            this.GroupMembers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GroupMembers.HideSelection = false;
            this.GroupMembers.Location = new System.Drawing.Point(0, 83);
            this.GroupMembers.Name = "GroupMembers";
            this.GroupMembers.Size = new System.Drawing.Size(136, 423);
            this.GroupMembers.TabIndex = 4;
            this.GroupMembers.View = System.Windows.Forms.View.List;
            this.GroupMembers.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GroupMembers_KeyDown);
            this.GroupMembers.DragDrop += new System.Windows.Forms.DragEventHandler(this.GroupMembers_DragDrop);
            this.GroupMembers.DragOver += new System.Windows.Forms.DragEventHandler(this.GroupMembers_DragOver);
            // 
            // GroupsDlgBase
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(136, 506);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.GroupMembers,
                                                                          this.DialogSplitter,
                                                                          this.TopPanel});
            this.Name = "GroupsDlgBase";
            this.Text = "GroupsDlg";
            this.TopPanel.ResumeLayout(false);
            this.AddGroupPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void buttonCreateGroup_Click(object sender, System.EventArgs e)
        {
            // Group creation is ignored while no document is active.
            if (MainForm.ActiveSLEDDoc == null)
            {
                return;
            }

            // Trimming means a name of only spaces counts as empty and creates nothing.
            string strNewGroupName  = textNewGroupName.Text.Trim();
            if (strNewGroupName.Length > 0)
            {
                ITraitHolder newTraitHolder = CreateGroup(strNewGroupName);
                // The new group is found by name in the list; if no row exists yet, nothing gets
                // selected.
                ListViewItem item = GroupsList.GetListViewItem(newTraitHolder.Name);
                if (item != null)
                {
                    // Selecting the row raises SelectedIndexChanged, which makes the new group the
                    // ActiveGroup.
                    item.Selected = true;
                    GroupsList.EnsureVisible(item.Index);
                }
            }
        }

		private void GroupsList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
                if (ActiveGroup != null)
                {
                    DeleteGroup(ActiveGroup);
                    // Clearing ActiveGroup also unbinds GroupMembers from the deleted group.
                    ActiveGroup = null;
                }
            }
		}

        private void GroupsList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (GroupsList.SelectedItems.Count > 0)
            {
                // MultiSelect is off, so only the first selected row matters; its text is used as
                // the lookup name in the groups provider.
                ActiveGroup = (ITraitHolderGroup)GroupsList.DataProvider.GetTraitHolderByName(GroupsList.SelectedItems[0].Text);
            }
            else
            {
                ActiveGroup = null;
            }
        }
        private void GroupMembers_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            if (ActiveGroup == null)
            {
                return;
            }
            ITraitHolder itemTrait = TraitHolderUtils.ExtractTraitHolderFromDragEvent(e);

            // Copy is offered only when the group accepts this holder; otherwise the effect is
            // left unchanged.
            if ((itemTrait != null) && ActiveGroup.CanAccept(itemTrait))
            {
                //a group holds numbers of existing trait holders
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// By default the dragged holder itself is added to the group.
        /// </summary>
        protected virtual ITraitHolder CreateGroupMember(ITraitHolder th)
        {
            return th;
        }

        private void GroupMembers_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            //get the trait holder that was dragged from the palette
            ITraitHolder itemTrait = TraitHolderUtils.ExtractTraitHolderFromDragEvent(e);
            // An ArgumentException from building or adding the member is shown to the user instead
            // of propagating.
            try
            {
                //let the derived dialog create the particular type of member it wants
                ITraitHolder newMember = CreateGroupMember(itemTrait);
                ActiveGroup.Add(newMember);
            } 
            catch (ArgumentException x)
            {
                MessageBox.Show("Cannot add " + itemTrait.Name + " to " + ActiveGroup.Name + "\n\"" + x.Message + "\"", "Cannot add to group");
            }
        }

		private void GroupMembers_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
                // The loop ends only once each removal drops its row from SelectedItems, which
                // depends on GroupMembers refreshing from ActiveGroup.
                while (GroupMembers.SelectedItems.Count > 0)
                {
                    ITraitHolder selItem = ((ITraitHolderProvider)ActiveGroup).GetTraitHolderByName(GroupMembers.SelectedItems[0].Text);
                    ActiveGroup.Remove(selItem);
                }
			}
		}

		private void GroupsList_SizeChanged(object sender, System.EventArgs e)
		{
			if (GroupsList.Columns.Count > 0)
			{
				// The single column is kept one pixel inside the client area, e.g. client width
				// 136 gives a column width of 135.
				GroupsList.Columns[0].Width = GroupsList.ClientSize.Width-1;
			}
		}
	}
}
