/*
 * Shows the entries of a TargetGroup as name and priority rows, and keeps each row current through
 * the group's entry-changed event. Activating a row lays a hidden text box over its priority cell.
 * Pressing Enter or leaving the box writes the parsed value back to the entry and hides the box.
 * The Delete key removes the selected entries from the group, and both kinds of edit are ignored
 * while ReadOnly is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Common;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls.Logic
{
	public class TargetGroupControl : System.Windows.Forms.UserControl
	{
		private TraitHolderListView listView;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderPriority;
		private System.Windows.Forms.TextBox textPriorityEdit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private TargetGroup m_TargetGroup = null;
		private bool m_bReadOnly = false;
		/// <summary>
		/// Built once in the constructor so the same delegate instance can be removed from an old
		/// group and added to a new one.
		/// </summary>
		private TargetGroupEntryEventHandler PropertyChangedHandler=null;

		public TargetGroupControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			PropertyChangedHandler = new TargetGroupEntryEventHandler(TargetGroup_TargetGroupEntryPropertiesChanged);
		}

		public TargetGroup TargetGroup
		{
			get { return m_TargetGroup; }
			set
			{
				// Unhooking must happen before the field changes, while TargetGroup still returns
				// the old group.
				OnTargetGroupChanging();
				
				m_TargetGroup = value;
					
				OnTargetGroupChanged();
			}
		}

        public bool ReadOnly
        {
            get { return m_bReadOnly; }
            set
            {
                m_bReadOnly = value;
            }
        }

		protected virtual void OnTargetGroupChanging()
		{
			if (TargetGroup != null)
			{
				TargetGroup.TargetGroupEntryPropertiesChanged -= PropertyChangedHandler;
			}
		}

		protected virtual void OnTargetGroupChanged()
		{
			listView.DataProvider = TargetGroup;
			
			if (TargetGroup != null)
			{
				TargetGroup.TargetGroupEntryPropertiesChanged += PropertyChangedHandler;
			}
		}

		private void TargetGroup_TargetGroupEntryPropertiesChanged(object sender, TargetGroupEntryEventArgs e)
		{
			// Rows are found by entry name, and an entry with no row is ignored.
			ListViewItem lvi = listView.GetListViewItem(e.tge.Name);
			if (lvi != null)
			{
				// Clearing first keeps the priority from being appended as an extra column on
				// every change.
				lvi.SubItems.Clear();
				UpdateItemLabels(e.tge, lvi);									
			}
		}

		private void UpdateItemLabels(TargetGroupEntry tge, ListViewItem lvi)
		{
			lvi.Text = tge.Name;
			lvi.SubItems.Add(tge.Priority.ToString());
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listView = new GartaRa.Tools.SLED.Controls.TraitHolderListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderPriority = new System.Windows.Forms.ColumnHeader();
			this.textPriorityEdit = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeaderName,
																					   this.columnHeaderPriority});
			this.listView.DataProvider = null;
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listView.HideSelection = false;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(150, 150);
			this.listView.TabIndex = 0;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
			this.listView.ItemActivate += new System.EventHandler(this.listView_ItemActivate);
			this.listView.ItemAdded += new GartaRa.Common.ListViewItemEventHandler(this.listView_ItemAdded);
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "Name";
			this.columnHeaderName.Width = 80;
			// 
			// columnHeaderPriority
			// 
			this.columnHeaderPriority.Text = "Priority";
			this.columnHeaderPriority.Width = 50;
			// 
			// textPriorityEdit
			// 
			this.textPriorityEdit.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textPriorityEdit.Location = new System.Drawing.Point(80, 24);
			this.textPriorityEdit.Name = "textPriorityEdit";
			this.textPriorityEdit.Size = new System.Drawing.Size(40, 13);
			this.textPriorityEdit.TabIndex = 1;
			this.textPriorityEdit.Text = "textPriorityEdit";
			this.textPriorityEdit.Visible = false;
			this.textPriorityEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textPriorityEdit_KeyPress);
			this.textPriorityEdit.Leave += new System.EventHandler(this.textPriorityEdit_Leave);
			// 
			// TargetGroupControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.textPriorityEdit,
																		  this.listView});
			this.Name = "TargetGroupControl";
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnResize(System.EventArgs nodThatShit)
		{
			base.OnResize(nodThatShit);
			// The name column takes whatever width the priority column leaves, less 2: a client
			// width of 150 with priority at 50 gives 98.
			columnHeaderName.Width = listView.ClientSize.Width - columnHeaderPriority.Width - 2;		
		}
		#region event handling
		private void listView_ItemAdded(object sender, ListViewItemEventArgs args)
		{			
			// Each row's Tag holds its TargetGroupEntry, which every handler below casts back
			// from.
			TargetGroupEntry tge = (TargetGroupEntry)args.lvi.Tag;
			UpdateItemLabels(tge, args.lvi);
		}

		private void listView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
            if (ReadOnly) return;
			if(e.KeyCode == Keys.Delete)
			{
				foreach(ListViewItem lvi in listView.SelectedItems)
				{
					TargetGroupEntry tge = (TargetGroupEntry)lvi.Tag;
					TargetGroup.Remove(tge);
				}
			}			
		}

		private void listView_ItemActivate(object sender, System.EventArgs e)
		{
            if (ReadOnly) return;
			if (listView.SelectedItems.Count < 1)
				return;
			
			ListViewItem lvi = listView.SelectedItems[0];
			TargetGroupEntry tge = (TargetGroupEntry)lvi.Tag;

			textPriorityEdit.Text = tge.Priority.ToString();
			// Places the box over the priority cell, just right of the name column, with small
			// offsets so it sits inside the row.
			textPriorityEdit.Top = lvi.Bounds.Top + 4;
			textPriorityEdit.Left = lvi.Bounds.Left + columnHeaderName.Width + 6;
			textPriorityEdit.Show();
			textPriorityEdit.Focus();
			textPriorityEdit.SelectAll();
		}

		private void CommitChanges()
		{
			// Works on the first selected row, since the list allows only one selection.
			ListViewItem lvi = listView.SelectedItems[0];
			TargetGroupEntry tge = (TargetGroupEntry)lvi.Tag;
			try
			{
				//just in case they entered a float, but we want an int
				float f = float.Parse(textPriorityEdit.Text);
				// Casting truncates toward zero, so "3.7" becomes 3 and "-2.5" becomes -2. Text
				// that fails to parse leaves the priority as it was, and the box is hidden either
				// way.
				int priority = (int)f;
				
                tge.Priority = priority;
			}
			catch (System.FormatException)
			{
			}
			textPriorityEdit.Hide();
		}

		private void textPriorityEdit_Leave(object sender, System.EventArgs e)
		{
			CommitChanges();
		}

		private void textPriorityEdit_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				CommitChanges();
				// Marking the key handled stops the carriage return from going on to the text box.
				e.Handled = true;
			}
		}
		#endregion

	}
}
