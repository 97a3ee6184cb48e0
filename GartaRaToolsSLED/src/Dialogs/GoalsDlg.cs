/*
 * Edits the active document's mission goals in a ListView, with one row per goal plus a trailing
 * placeholder row for Goal.Empty that stands for "add new". Activating a row lays name, type and
 * state combo boxes and four team check boxes over it. When focus leaves all of those controls,
 * the values are written to the Goal and the list is rebuilt. Delete, Up and Down act on the
 * document's Goals list, then rebuild the view. Because rows are rebuilt from that list in order,
 * a row's index equals the goal's index and the placeholder row is always last.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Common.Asset;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class GoalsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ColumnHeader GoalNameHeader;
		private System.Windows.Forms.ColumnHeader GoalTypeHeader;
		private System.Windows.Forms.ListView	GoalsList;
		private System.Windows.Forms.ComboBox GoalTypeCombo;
		private System.Windows.Forms.ColumnHeader GoalStateHeader;
		private System.Windows.Forms.ComboBox GoalStateCombo;
		private System.Windows.Forms.ComboBox comboGoalName;
		private System.Windows.Forms.ColumnHeader GoalTeamsHeader;
		private System.Windows.Forms.CheckBox Team1;
		private System.Windows.Forms.CheckBox Team2;
		private System.Windows.Forms.CheckBox Team3;
		private System.Windows.Forms.CheckBox Team4;
		private System.Windows.Forms.Button buttonMoveUp;
		private System.Windows.Forms.Button buttonMoveDown;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The goal under in-place edit; it is non-null only while the overlay controls are in use,
		/// and EndEditingIfFocusLeft relies on that.
		/// </summary>
		private Goal	m_EditGoal = null;
		/// <summary>
		/// Set when the placeholder row was activated; the fresh Goal is then added to the document
		/// only if the edit is committed.
		/// </summary>
		private bool	m_bEditingNew = false;

		public GoalsDlg()
		{

			InitializeComponent();
			
			// The items are enum values, so ExtractEditControlData can cast SelectedItem straight
			// back to Goal.GoalTypes.
			GoalTypeCombo.Items.AddRange(
				new object[]	{
									Goal.GoalTypes.Primary,
									Goal.GoalTypes.Secondary,
									Goal.GoalTypes.Bonus
								}
				);
			GoalTypeCombo.Visible = false;
			comboGoalName.Visible = false;
			GoalStateCombo.Visible = false;
			Team1.Visible = false;
			Team2.Visible = false;
			Team3.Visible = false;
			Team4.Visible = false;

			// The allowed states come from the game schema's "GoalStates" enumeration, and a
			// goal's GoalState holds one of these strings.
			Schema.EnumerationTemplate ett = App.GameSchema.GetEnumerationTemplateByName("GoalStates");
			foreach(string	goalState in ett.Options)
			{
				GoalStateCombo.Items.Add(goalState);
			}
		}


		/// <summary>
		/// Each time the form is shown, the rows and the name choices are reloaded, so they match
		/// the document that is active at that moment; goal names are localization keys.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (this.Visible)
			{
				RefreshGoalsList();
				comboGoalName.Items.Clear();
			
				foreach(LocalizationItem item in MainForm.ActiveSLEDDoc.GetAvailableTGLStrings())
				{
					comboGoalName.Items.Add(item.Key);
				}
			}
		}

		private void RefreshGoalsList()
		{
			GoalsList.Items.Clear();

			foreach(Goal g in MainForm.ActiveSLEDDoc.Goals)
			{
				AddGoalToGoalsList(g);
			}

			AddGoalToGoalsList(Goal.Empty);
		}

		/// <summary>
		/// The team column lists each set bit as a team number (bit team-1). For example, TeamBits
		/// 5 gives "Teams: 1, 3, " with its trailing separator.
		/// </summary>
		private ListViewItem CreateListViewItemFromGoal(Goal value)
		{
			ListViewItem listViewItem = new ListViewItem(value.Name);
			listViewItem.SubItems.Add(value.GoalType.ToString());
			listViewItem.SubItems.Add(value.GoalState);

			string temp = @"Teams: ";
			for(int team = 1; team <= 4; ++team)
			{
				if((value.TeamBits & (1 << (team - 1))) != 0)
					temp += team + ", ";
			}
			listViewItem.SubItems.Add(temp);
			return listViewItem;
		}

		private void AddGoalToGoalsList(Goal value)
		{
			ListViewItem listViewItem = CreateListViewItemFromGoal(value);			

			GoalsList.Items.Add(listViewItem);
		}

		/// <summary>
		/// The new row goes in before the last row, so the placeholder stays at the end; the Goal
		/// is not added to the document here.
		/// </summary>
		private Goal AppendNewGoal()
		{
			Goal	g = new Goal();
			ListViewItem	newItem = CreateListViewItemFromGoal(g);
			GoalsList.Items.Insert(GoalsList.Items.Count - 1, newItem);	
			return g;
		}

		private void PrepareEditingControls()
		{
			if(GoalsList.SelectedItems.Count == 1)
			{
				ListViewItem	item = GoalsList.SelectedItems[0];

				// The Goals indexer is looked up by the row's displayed name; the placeholder row
				// yields Goal.Empty and switches to new-goal mode.
				m_EditGoal = MainForm.ActiveSLEDDoc.Goals[item.Text];
				if(m_EditGoal == Goal.Empty)
				{
					m_bEditingNew = true;
					m_EditGoal = new Goal();
				}
				else
				{
					m_bEditingNew = false;
				}

				//Places names edit based on positions of the list view items
				int		xLoc = 3;
				comboGoalName.Top = item.Bounds.Top + 3;
				comboGoalName.Height = item.Bounds.Height + 2;
				comboGoalName.Left = xLoc + 2;
				comboGoalName.Width = GoalsList.Columns[0].Width - 3;
				// If the goal's name is not among the localization keys, nothing is selected, and
				// a later commit then saves nothing.
				comboGoalName.SelectedItem = m_EditGoal.Name;
				comboGoalName.Visible = true;

				xLoc += GoalsList.Columns[0].Width;
				GoalTypeCombo.Top = item.Bounds.Top;
				GoalTypeCombo.Height = item.Bounds.Height;
				GoalTypeCombo.Left = xLoc;
				GoalTypeCombo.Width = GoalsList.Columns[1].Width;
				GoalTypeCombo.SelectedItem = m_EditGoal.GoalType;
				GoalTypeCombo.Visible = true;

				xLoc += GoalsList.Columns[1].Width;
				GoalStateCombo.Top = item.Bounds.Top;
				GoalStateCombo.Height = item.Bounds.Height;
				GoalStateCombo.Left = xLoc;
				GoalStateCombo.Width = GoalsList.Columns[2].Width;
				GoalStateCombo.SelectedItem = m_EditGoal.GoalState;
				GoalStateCombo.Visible = true;

				xLoc += GoalsList.Columns[2].Width;

				Team1.Top = item.Bounds.Top;
				Team1.Checked = ((m_EditGoal.TeamBits & 1) != 0);
				Team1.Visible = true;
				Team2.Top = item.Bounds.Top;
				Team2.Checked = ((m_EditGoal.TeamBits & 2) != 0);
				Team2.Visible = true;
				Team3.Top = item.Bounds.Top;
				Team3.Checked = ((m_EditGoal.TeamBits & 4) != 0);
				Team3.Visible = true;
				Team4.Top = item.Bounds.Top;
				Team4.Checked = ((m_EditGoal.TeamBits & 8) != 0);
				Team4.Visible = true;
				xLoc += GoalsList.Columns[3].Width;


				// This strips the state text from the row under the combo; the row is recreated
				// from the document when the edit ends.
				item.SubItems.Remove(item.SubItems[2]);
				// Focus starts in an overlay control, so the edit ends through the Leave handlers.
				comboGoalName.Focus();
			}
		}

		private void HideEditingControls()
		{
			m_EditGoal = null;
			comboGoalName.Visible = false;
			GoalTypeCombo.Visible = false;
			GoalStateCombo.Visible = false;
			Team1.Visible = false;
			Team2.Visible = false;
			Team3.Visible = false;
			Team4.Visible = false;
		}

		private bool	AnyControlHasFocus()
		{
			return (comboGoalName.Focused 
				|| GoalTypeCombo.Focused 
				|| GoalStateCombo.Focused 
				|| Team1.Focused 
				|| Team2.Focused
				|| Team3.Focused 
				|| Team4.Focused);
		}

		private void	ExtractEditControlData()
		{
			// Changes are committed only when a name is chosen; otherwise they are dropped, but
			// the list is still rebuilt and the overlays hidden.
			if(comboGoalName.SelectedIndex >= 0)
			{
				m_EditGoal.Name = (string)comboGoalName.SelectedItem;
				m_EditGoal.GoalType = (Goal.GoalTypes)GoalTypeCombo.SelectedItem;
				m_EditGoal.GoalState = (string)GoalStateCombo.SelectedItem;

				// The bits are rebuilt from the check boxes; for example, teams 1 and 4 checked
				// give 1|8 = 9.
				m_EditGoal.TeamBits = 0;
				if( Team1.Checked) { m_EditGoal.TeamBits |= 1; }
				if( Team2.Checked) { m_EditGoal.TeamBits |= 2; }
				if( Team3.Checked) { m_EditGoal.TeamBits |= 4; }
				if( Team4.Checked) { m_EditGoal.TeamBits |= 8; }

				if(m_bEditingNew)
				{
					// A new goal is appended to the document, so after the refresh it appears just
					// above the placeholder.
					MainForm.ActiveSLEDDoc.Goals.Add(m_EditGoal);
				}
			}

			RefreshGoalsList();
			HideEditingControls();
		}

		private void DeleteSelected()
		{
			if(GoalsList.SelectedItems.Count == 1)
			{
				ListViewItem	item = GoalsList.SelectedItems[0];

				m_EditGoal = MainForm.ActiveSLEDDoc.Goals[item.Text];
				MainForm.ActiveSLEDDoc.Goals.Remove(m_EditGoal);
				RefreshGoalsList();
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.GoalsList = new System.Windows.Forms.ListView();
			this.GoalNameHeader = new System.Windows.Forms.ColumnHeader();
			this.GoalTypeHeader = new System.Windows.Forms.ColumnHeader();
			this.GoalStateHeader = new System.Windows.Forms.ColumnHeader();
			this.GoalTeamsHeader = new System.Windows.Forms.ColumnHeader();
			this.GoalTypeCombo = new System.Windows.Forms.ComboBox();
			this.GoalStateCombo = new System.Windows.Forms.ComboBox();
			this.comboGoalName = new System.Windows.Forms.ComboBox();
			this.Team1 = new System.Windows.Forms.CheckBox();
			this.Team2 = new System.Windows.Forms.CheckBox();
			this.Team3 = new System.Windows.Forms.CheckBox();
			this.Team4 = new System.Windows.Forms.CheckBox();
			this.buttonMoveUp = new System.Windows.Forms.Button();
			this.buttonMoveDown = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// GoalsList
			// 
			this.GoalsList.Activation = System.Windows.Forms.ItemActivation.Standard;
			this.GoalsList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						this.GoalNameHeader,
																						this.GoalTypeHeader,
																						this.GoalStateHeader,
																						this.GoalTeamsHeader});
			this.GoalsList.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.GoalsList.FullRowSelect = true;
			this.GoalsList.GridLines = true;
			this.GoalsList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.GoalsList.MultiSelect = false;
			this.GoalsList.Name = "GoalsList";
			this.GoalsList.Size = new System.Drawing.Size(800, 296);
			this.GoalsList.TabIndex = 0;
			this.GoalsList.View = System.Windows.Forms.View.Details;
			this.GoalsList.ItemActivate += new System.EventHandler(this.GoalsList_ItemActivate);
			this.GoalsList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GoalsList_KeyDown);
			// 
			// GoalNameHeader
			// 
			this.GoalNameHeader.Text = "Goal Name";
			this.GoalNameHeader.Width = 399;
			// 
			// GoalTypeHeader
			// 
			this.GoalTypeHeader.Text = "Goal Type";
			this.GoalTypeHeader.Width = 120;
			// 
			// GoalStateHeader
			// 
			this.GoalStateHeader.Text = "Goal State";
			this.GoalStateHeader.Width = 120;
			// 
			// GoalTeamsHeader
			// 
			this.GoalTeamsHeader.Text = "Goal Teams";
			this.GoalTeamsHeader.Width = 150;
			// 
			// GoalTypeCombo
			// 
			this.GoalTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.GoalTypeCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.GoalTypeCombo.IntegralHeight = false;
			this.GoalTypeCombo.Location = new System.Drawing.Point(400, 24);
			this.GoalTypeCombo.Name = "GoalTypeCombo";
			this.GoalTypeCombo.Size = new System.Drawing.Size(121, 21);
			this.GoalTypeCombo.TabIndex = 1;
			this.GoalTypeCombo.Leave += new System.EventHandler(this.EditControl_FocusLeave);
			// 
			// GoalStateCombo
			// 
			this.GoalStateCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.GoalStateCombo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.GoalStateCombo.Location = new System.Drawing.Point(528, 24);
			this.GoalStateCombo.Name = "GoalStateCombo";
			this.GoalStateCombo.Size = new System.Drawing.Size(121, 21);
			this.GoalStateCombo.TabIndex = 3;
			this.GoalStateCombo.Leave += new System.EventHandler(this.EditControl_FocusLeave);
			// 
			// comboGoalName
			// 
			this.comboGoalName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboGoalName.Location = new System.Drawing.Point(128, 24);
			this.comboGoalName.Name = "comboGoalName";
			this.comboGoalName.Size = new System.Drawing.Size(264, 21);
			this.comboGoalName.Sorted = true;
			this.comboGoalName.TabIndex = 4;
			this.comboGoalName.Leave += new System.EventHandler(this.EditControl_FocusLeave);
			// 
			// Team1
			// 
			this.Team1.BackColor = System.Drawing.SystemColors.Window;
			this.Team1.Location = new System.Drawing.Point(648, 24);
			this.Team1.Name = "Team1";
			this.Team1.Size = new System.Drawing.Size(24, 24);
			this.Team1.TabIndex = 5;
			this.Team1.Text = "1";
			this.Team1.Leave += new System.EventHandler(this.EditControl_FocusLeave);
			// 
			// Team2
			// 
			this.Team2.BackColor = System.Drawing.SystemColors.Window;
			this.Team2.Location = new System.Drawing.Point(680, 24);
			this.Team2.Name = "Team2";
			this.Team2.Size = new System.Drawing.Size(32, 24);
			this.Team2.TabIndex = 6;
			this.Team2.Text = "2";
			this.Team2.Leave += new System.EventHandler(this.EditControl_FocusLeave);
			// 
			// Team3
			// 
			this.Team3.BackColor = System.Drawing.SystemColors.Window;
			this.Team3.Location = new System.Drawing.Point(712, 24);
			this.Team3.Name = "Team3";
			this.Team3.Size = new System.Drawing.Size(32, 24);
			this.Team3.TabIndex = 7;
			this.Team3.Text = "3";
			this.Team3.Leave += new System.EventHandler(this.EditControl_FocusLeave);
			// 
			// Team4
			// 
			this.Team4.BackColor = System.Drawing.SystemColors.Window;
			this.Team4.Location = new System.Drawing.Point(744, 24);
			this.Team4.Name = "Team4";
			this.Team4.Size = new System.Drawing.Size(32, 24);
			this.Team4.TabIndex = 8;
			this.Team4.Text = "4";
			this.Team4.Leave += new System.EventHandler(this.EditControl_FocusLeave);
			// 
			// buttonMoveUp
			// 
			this.buttonMoveUp.Location = new System.Drawing.Point(16, 264);
			this.buttonMoveUp.Name = "buttonMoveUp";
			this.buttonMoveUp.Size = new System.Drawing.Size(56, 24);
			this.buttonMoveUp.TabIndex = 9;
			this.buttonMoveUp.Text = "Up";
			this.buttonMoveUp.Click += new System.EventHandler(this.buttonMoveUp_Click);
			// 
			// buttonMoveDown
			// 
			this.buttonMoveDown.Location = new System.Drawing.Point(96, 264);
			this.buttonMoveDown.Name = "buttonMoveDown";
			this.buttonMoveDown.Size = new System.Drawing.Size(56, 24);
			this.buttonMoveDown.TabIndex = 10;
			this.buttonMoveDown.Text = "Down";
			this.buttonMoveDown.Click += new System.EventHandler(this.buttonMoveDown_Click);
			// 
			// GoalsDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(794, 295);
			this.Controls.Add(this.buttonMoveDown);
			this.Controls.Add(this.buttonMoveUp);
			this.Controls.Add(this.Team4);
			this.Controls.Add(this.Team3);
			this.Controls.Add(this.Team2);
			this.Controls.Add(this.Team1);
			this.Controls.Add(this.comboGoalName);
			this.Controls.Add(this.GoalStateCombo);
			this.Controls.Add(this.GoalTypeCombo);
			this.Controls.Add(this.GoalsList);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GoalsDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Mission Goals";
			this.ResumeLayout(false);

		}
		#endregion

		private void GoalsList_ItemActivate(object sender, System.EventArgs e)
		{
			PrepareEditingControls();
		}

		private void EditControl_FocusLeave(object sender, System.EventArgs e)
		{
			// Mono raises Leave before the focus moves, so the check waits until it has moved.
			BeginInvoke(new MethodInvoker(EndEditingIfFocusLeft));
		}

		/// <summary>
		/// Committing only when none of the overlay controls has focus lets the user tab among them
		/// without ending the edit.
		/// </summary>
		private void EndEditingIfFocusLeft()
		{
			if(m_EditGoal != null && AnyControlHasFocus() == false)
			{
				ExtractEditControlData();
			}
		}

		private void GoalsList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete)
			{	
				DeleteSelected();
			}
		}
		/// <summary>
		/// The goal is removed and then reinserted one slot earlier, which swaps it with its
		/// predecessor; the index must be at least 1.
		/// </summary>
		private void DoSortUp(int index)
		{
			Goal	g = MainForm.ActiveSLEDDoc.Goals[index];
			MainForm.ActiveSLEDDoc.Goals.RemoveAt(index);
			MainForm.ActiveSLEDDoc.Goals.Insert(index - 1, g);
		}
		private void DoSortDown(int index)
		{
			Goal	g = MainForm.ActiveSLEDDoc.Goals[index];
			MainForm.ActiveSLEDDoc.Goals.RemoveAt(index);
			MainForm.ActiveSLEDDoc.Goals.Insert(index + 1, g);
		}

		private void buttonMoveUp_Click(object sender, System.EventArgs e)
		{
			if(GoalsList != null && GoalsList.SelectedItems.Count == 1)
			{
				int	index = GoalsList.SelectedIndices[0];
				// The first row can't move up, and neither can the placeholder row. For example,
				// with three goals plus the placeholder, selecting row 2 moves that goal to index
				// 1 and reselects row 1.
				if(index == 0 || index == (GoalsList.Items.Count - 1))
				{
					// can't
					GoalsList.Focus();
					GoalsList.Items[index].Selected = true;
					return;
				}

				DoSortUp(index);
				RefreshGoalsList();
				// The rebuild clears the selection, so the moved row is reselected at its new
				// index.
				GoalsList.Focus();
				GoalsList.Items[index - 1].Selected = true;
			}
		}

		private void buttonMoveDown_Click(object sender, System.EventArgs e)
		{
			if(GoalsList != null && GoalsList.SelectedItems.Count == 1)
			{
				int	index = GoalsList.SelectedIndices[0];
				// The last real goal (Count-2) and the placeholder (Count-1) can't move down,
				// since that would put a goal after the placeholder or go past the end of the
				// list.
				if(index >= (GoalsList.Items.Count - 2))
				{
					// can't
					GoalsList.Focus();
					GoalsList.Items[index].Selected = true;
					return;
				}

				DoSortDown(index);
				RefreshGoalsList();
				GoalsList.Focus();
				GoalsList.Items[index + 1].Selected = true;
			}
		}
	}
}
