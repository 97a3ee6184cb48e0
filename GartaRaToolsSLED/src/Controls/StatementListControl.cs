/*
 * Hosts a StatementListBox with move up, move down and delete buttons for a StatementListBase.
 * Setting StatementList moves the added and removed handlers from the old list to the new one,
 * hands the list to the box and fills it. Each later change to the list refills the box while
 * keeping the selection in range. The buttons edit the list and move the selection along with the
 * moved item.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Controls.Logic;
using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// This is the base user control for all the statement lists.
	/// </summary>
	public class StatementListControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel RightPanel;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;
		private GartaRa.Tools.SLED.Controls.Logic.StatementListBox statementListBox;
		private System.Windows.Forms.Button buttonDelete;
		private GartaRa.Tools.SLED.Data.StatementListBase m_StatementList;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Kept in fields so the setter can unsubscribe exactly the delegates it subscribed.
		/// </summary>
		private System.EventHandler ItemAddedHandler=null;
		private System.EventHandler ItemRemovedHandler=null;

		public StatementListControl()
		{
			InitializeComponent();

			ItemAddedHandler = new System.EventHandler(StatementList_ItemAdded);
			ItemRemovedHandler = new System.EventHandler(StatementList_ItemRemoved);
		}

		public StatementListBase StatementList
		{
			get { return m_StatementList; }
			set
			{
				if(m_StatementList != null)
				{
					m_StatementList.ItemAdded -= ItemAddedHandler;
					m_StatementList.ItemRemoved -= ItemRemovedHandler;
				}

				m_StatementList = value;
				// The box is given the new list even when it is null, but filling and resetting
				// happen only for a non-null list.
				statementListBox.StatementList = m_StatementList;

				if(m_StatementList != null)
				{
					m_StatementList.ItemAdded += ItemAddedHandler;
					m_StatementList.ItemRemoved += ItemRemovedHandler;

					PopulateStatementBox();
					statementListBox.Reset();
				}
			}
		}

		private void StatementList_ItemAdded(object sender, System.EventArgs e)
		{
			PopulateStatementBox();
		}

		private void StatementList_ItemRemoved(object sender, System.EventArgs e)
		{
			PopulateStatementBox();
		}

		protected void PopulateStatementBox()
		{
			// Remembers the selection across the refresh and clamps it to the last row: selection
			// 4 on a list shrunk to 4 items becomes 3, and an empty list gives -1.
			int si = statementListBox.SelectedIndex;

			statementListBox.RefreshList();
				
			if(si > statementListBox.StatementList.Count - 1)
				si = statementListBox.StatementList.Count - 1;
			statementListBox.SelectedIndex = si;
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

		private void DeleteSelected()
		{
			// -1 means nothing is selected, so nothing is removed.
			if (statementListBox.SelectedIndex != -1 )
			{
				StatementList.RemoveAt(statementListBox.SelectedIndex);	
				PopulateStatementBox();
			}
		}


		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (StatementListControl));
            RightPanel = new System.Windows.Forms.Panel();
            buttonDelete = new System.Windows.Forms.Button();
            buttonMoveDown = new System.Windows.Forms.Button();
            buttonMoveUp = new System.Windows.Forms.Button();
            statementListBox = new GartaRa.Tools.SLED.Controls.Logic.StatementListBox();
            RightPanel.SuspendLayout();
            SuspendLayout();

            // 
            // RightPanel
            // 
            RightPanel.Controls.AddRange(new Control[]
                                             {
                                                 buttonDelete,
                                                 buttonMoveDown,
                                                 buttonMoveUp
                                             });
            RightPanel.Dock = System.Windows.Forms.DockStyle.Right;
            RightPanel.Location = new Point(412, 0);
            RightPanel.Name = "RightPanel";
            RightPanel.Size = new Size(20, 208);
            RightPanel.TabIndex = 0;
            // 
            // buttonDelete
            // 
            buttonDelete.Image = (Image)resources.GetObject("buttonDelete.Image");
            buttonDelete.Location = new Point(0, 64);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new Size(20, 20);
            buttonDelete.TabIndex = 2;
            buttonDelete.Click += new EventHandler(buttonDelete_Click);
            // 
            // buttonMoveDown
            // 
            buttonMoveDown.Image = (Image)resources.GetObject("buttonMoveDown.Image");
            buttonMoveDown.Location = new Point(0, 24);
            buttonMoveDown.Name = "buttonMoveDown";
            buttonMoveDown.Size = new Size(20, 20);
            buttonMoveDown.TabIndex = 1;
            buttonMoveDown.Click += new EventHandler(buttonMoveDown_Click);
            // 
            // buttonMoveUp
            // 
            buttonMoveUp.Image = (Image)resources.GetObject("buttonMoveUp.Image");
            buttonMoveUp.Name = "buttonMoveUp";
            buttonMoveUp.Size = new Size(20, 20);
            buttonMoveUp.TabIndex = 0;
            buttonMoveUp.Click += new EventHandler(buttonMoveUp_Click);
            // 
            // statementListBox
            // 
            statementListBox.Dock = DockStyle.Fill;
            statementListBox.Name = "statementListBox";
            statementListBox.SelectedIndex = -1;
            statementListBox.Size = new Size(412, 208);
            statementListBox.StatementList = null;
            statementListBox.TabIndex = 2;

            // 
            // StatementListControl
            // 
            Controls.AddRange(new Control[]
                                  {
                                      statementListBox,
                                      RightPanel
                                  });
            Name = "StatementListControl";
            Size = new Size(432, 208);
            RightPanel.ResumeLayout(false);
            ResumeLayout(false);

        }

		#endregion

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			int si = statementListBox.SelectedIndex;
			StatementList.MoveUp(si);
			PopulateStatementBox();

			// The selection follows the moved item up, and at the top row it stays at 0.
			if(si > 0)
				statementListBox.SelectedIndex = si-1;
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			int si = statementListBox.SelectedIndex;
			StatementList.MoveDown(si);
			PopulateStatementBox();

			// The selection follows the moved item down unless it was already the last row.
			if(si+1 < statementListBox.StatementList.Count)
				statementListBox.SelectedIndex = si+1;

		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			DeleteSelected();
		}

	}
}
