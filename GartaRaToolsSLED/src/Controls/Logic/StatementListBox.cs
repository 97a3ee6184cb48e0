/*
 * Displays a scrollable vertical stack of StatementControls, one per IStatement in StatementList,
 * inside mainPanel with a scroll bar beside it. Controls are pooled in
 * StatementControlInfoCollection: RefreshList hides and resets them all, then reads them by index.
 * That read reactivates existing controls or creates new ones, so the pool grows but never
 * shrinks, and ActiveControls counts the leading controls in use. The scroll bar's value counts
 * statements, not pixels, and RepositionControls shifts every control up by the summed heights of
 * the statements above it. Selection is an index kept here; statement controls report clicks
 * through SelectStatementControl.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Controls.Logic
{
	/// <summary>
	/// Summary description for StatementListBox.
	/// </summary>
	public class StatementListBox : System.Windows.Forms.UserControl
	{
        // Create a collection of StatementControls
        private class StatementControlInfo
        {
            /// <summary>
            /// The wrapped control; its position in the pool is its display position.
            /// </summary>
            public StatementControl Control = null;

            public StatementControlInfo(StatementControl control)
            {
                Control = control;
            }
            
            public bool Active
            {
                get
                {
                    // Active is simply visibility, so a hidden control counts as free for reuse.
                    return Control.Visible;
                }
                set
                {
                    if (value)
                    {
                        Control.Show();
                    }
                    else
                    {
                        // Hiding also resets the control, clearing its statement and highlight so
                        // stale text never shows when the control is reused.
                        Control.Hide();
                        Control.Reset();
                    }
                }
            }
        }


        /// <summary>
        /// Pool of StatementControlInfo entries. HostPanel must be set before any index past the
        /// end of the pool is read, because new controls are added to that panel.
        /// </summary>
        private class StatementControlInfoCollection : System.Collections.CollectionBase
        {
            /// <summary>
            /// Number of leading pool entries in use; only Reset lowers it and only the indexer
            /// getter raises it.
            /// </summary>
            private int            m_iActiveControls = 0;
            private System.Windows.Forms.Panel hostPanel;

            public void Reset()
            {
                // Call reset on all StatementControls to clear
                // the statement field
                for (int iIndex = 0; iIndex < List.Count; ++iIndex)
                {
                    ((StatementControlInfo)List[iIndex]).Active = false;
                }
                // Entries stay in the pool after deactivation so later refreshes reuse them.
                m_iActiveControls = 0;
            }

            public int ActiveControls
            {
                get
                {
                    return m_iActiveControls;
                }
            }

            public StatementControlInfo this[int index]
            {
                get
                {
                    // Reading an index is what marks it as in use: reading index 4 when 2 entries
                    // are active makes ActiveControls 5.
                    if (index >= m_iActiveControls)
                    {
                        m_iActiveControls = index + 1;
                    }
                    // make sure all controls in the index range are active
                    if (index < List.Count)
                    {
                        // Walks down from index, activating inactive entries, and stops at the
                        // first active one; after Reset, reading 0, 1 and 2 in turn activates one
                        // entry per read.
                        for (int i = index; i >= 0 && !((StatementControlInfo)List[i]).Active; i--)
                        {
                            ((StatementControlInfo)List[i]).Active = true;
                        }
                        return ((StatementControlInfo)List[index]);
                    }
                    else
                    {
                        // Past the end, controls are created and activated one by one until index
                        // exists, so reading index 3 of an empty pool creates four.
                        while (List.Count <= index)
                        {
                            StatementControl control = CreateStatementControl();
                            StatementControlInfo newInfo = new StatementControlInfo(control);
                            newInfo.Active = true;
                            List.Add(newInfo);
                        }

                        return ((StatementControlInfo)List[index]);
                    }
                }
                set
                {
                    // Replaces the entry without changing ActiveControls or visibility.
                    List[index] = value;
                }
            }

            public int GetYPositionOf(int index)
            {
                int yPos = 0;
                // Sums the heights of entries 0 to index-1 through the indexer, so index must not
                // exceed ActiveControls or the reads would activate more entries; heights 32, 47
                // and 32 give 79 for index 2.
                for (int i=0;i<index;i++)
                {
                    yPos += this[i].Control.Height;
                }
                return yPos;
            }

            public System.Windows.Forms.Panel HostPanel
            {
                get
                {
                    return hostPanel;
                }
                set
                {
                    hostPanel = value;
                }
            }
            
            private StatementControl CreateStatementControl()
            {
                StatementControl control = new StatementControl();
                control.TabStop = false;
                // New controls start at the panel's client width, and their own Resize handler
                // then sets their height.
                control.Width = hostPanel.ClientSize.Width;
                hostPanel.Controls.Add(control);
                return control;
            }
        }

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.VScrollBar vScrollBar;

        private StatementControlInfoCollection StatementControls = new StatementControlInfoCollection();

        /// <summary>
        /// -1 means nothing is selected; values outside 0..ActiveControls-1 are stored but
        /// highlight no control.
        /// </summary>
        private int m_iSelectedIndex = -1;
		
        private StatementListBase m_StatementList = null;


        #region Constructors / Destructors

		public StatementListBox()
		{
			InitializeComponent();

            // Initialize the collection of Statement controls
            StatementControls.HostPanel = mainPanel;
		}

        #endregion

        #region Properties

        public int SelectedIndex
		{
			get
			{
				return m_iSelectedIndex;
			}
			set
			{
                // The old control is unhighlighted before the index changes, so at most one
                // control shows as selected.
                if ((m_iSelectedIndex >= 0) && (m_iSelectedIndex < StatementControls.ActiveControls))
                {
                    SelectedControl.Selected = false;
                }
				m_iSelectedIndex = value;
                if ((m_iSelectedIndex >= 0) && (m_iSelectedIndex < StatementControls.ActiveControls))
                {
                    SelectedControl.Selected = true;
                }
			}
		}

        public StatementControl SelectedControl
        {
            get
            {
                // The range check comes first so this getter never grows the pool.
                if ((m_iSelectedIndex >= 0) && (m_iSelectedIndex < StatementControls.ActiveControls))
                {
                    return StatementControls[m_iSelectedIndex].Control;
                }
                return null;
            }
        }

        public StatementListBase StatementList
        {
            get
            {
                return m_StatementList;
            }
            set
            {
                m_StatementList = value;
            }
        }

        #endregion

        #region Control functionality

        public void RefreshList()
        {
            // Set directly rather than through SelectedIndex, because the pool reset on the next
            // line resets every control and so clears the highlight anyway.
            m_iSelectedIndex = -1;

            StatementControls.Reset();
            int index = 0;

            // Fill Statements only if StatementList is not null
            if (StatementList != null)
            {
                foreach (IStatement stmt in StatementList)
                {
                    // The indexer grows or reactivates the pool as statements are assigned, so
                    // ActiveControls ends equal to the statement count.
                    StatementControls[index].Control.Statement = stmt;
                    index++;
                }
            }

            // Check if the scrollbar selection is out of bounds and adjust if necessary.
            // This happens when the logic gets smaller.
            if (vScrollBar.Value >= StatementControls.ActiveControls && StatementControls.ActiveControls > 0)
            {
                // At value 7 with a list now holding 5 statements, the value becomes 4, so
                // GetYPositionOf in RepositionControls reads only active entries.
                vScrollBar.Value = StatementControls.ActiveControls - 1;
            }
            RepositionControls();

            // Enable/disable the scrollbar accordingly
            if (IsScrollingRequired())
            {
                vScrollBar.Minimum = 0;
                // With Maximum equal to the statement count and LargeChange 4, user scrolling
                // stops at ActiveControls minus 3, because WinForms caps interactive values at
                // Maximum - LargeChange + 1.
                vScrollBar.Maximum = StatementControls.ActiveControls;
                vScrollBar.Enabled = true;
            }
            else
            {
                // When everything fits, the list is pinned to the top.
                vScrollBar.Value = 0;
                vScrollBar.Enabled = false;
            }
        }

        public void Reset()
        {
            vScrollBar.Value = 0;
            // Selects the first statement; if none is active, index 0 is stored without
            // highlighting anything.
            SelectedIndex = 0;
        }

        private bool IsScrollingRequired()
        {
            if (StatementControls.ActiveControls > 0)
            {
                // True when the bottom edge of the last active control falls below the panel's
                // client area; controls 32, 47 and 32 high in a 100-pixel panel end at 111, so
                // scrolling is needed.
                return StatementControls.GetYPositionOf(StatementControls.ActiveControls - 1) + StatementControls[StatementControls.ActiveControls - 1].Control.Height > mainPanel.ClientSize.Height;
            }

            return false;
        }

        #endregion

        public void SelectStatementControl(StatementControl sc)
        {
            if ( sc == null)
                throw new ArgumentNullException("sc");

            int index = 0;
            // Pool position equals display index, so the matching entry's position becomes
            // SelectedIndex; a control that is not in the pool changes nothing.
            foreach (StatementControlInfo info in StatementControls)
            {
                if (info.Control == sc)
                {
                    SelectedIndex = index;
                    break;
                }
                ++index;
            }
        }

        public void RepositionControls()
        {
            if (StatementControls.ActiveControls == 0)
            {
                return; // Can't reposition if there aren't any
            }

            // The offset is the stacked height of the statements above the scroll value, so the
            // statement at that value sits at the top of the panel.
            int startYPos = StatementControls.GetYPositionOf(vScrollBar.Value); // start at top for scroll position
            int currentYPos = 0;

            // Every pool entry is moved, hidden ones included; because RefreshList fills from
            // index 0, the hidden entries sit after the active ones.
            foreach (StatementControlInfo info in StatementControls)
            {
                info.Control.Top = currentYPos - startYPos;
                currentYPos += info.Control.Height;
            }
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.mainPanel = new System.Windows.Forms.Panel();
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.SystemColors.Window;
            this.mainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(304, 192);
            this.mainPanel.TabIndex = 0;
            // 
            // vScrollBar
            // 
            this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar.LargeChange = 4;
            this.vScrollBar.Location = new System.Drawing.Point(304, 0);
            this.vScrollBar.Maximum = 5;
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(16, 192);
            this.vScrollBar.TabIndex = 1;
            this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
            // 
            // StatementListBox
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {this.mainPanel,
                                                                       this.vScrollBar});
            this.Name = "StatementListBox";
            this.Size = new System.Drawing.Size(320, 192);
            this.Resize += new System.EventHandler(this.StatementListBox_Resize);
            this.ResumeLayout(false);

		}
		#endregion

        private void vScrollBar_ValueChanged(object sender, System.EventArgs e)
        {
            // A scroll change only moves controls; statements and heights are left as they are.
            RepositionControls();
        }

        private void StatementListBox_Resize(object sender, System.EventArgs e)
        {
            // move all statement controls to the new size of the panel
            for (int i = 0; i < StatementControls.ActiveControls; i++)
            {
                // Each width change fires that control's Resize handler, which recomputes its
                // wrapped height.
                StatementControls[i].Control.Width = this.ClientSize.Width;
            }

            // Heights may have changed, so recompute scrolling need and positions
            if (IsScrollingRequired())
            {
                vScrollBar.Minimum = 0;
                vScrollBar.Maximum = StatementControls.ActiveControls;
                vScrollBar.Enabled = true;
            }
            else
            {
                vScrollBar.Value = 0;
                vScrollBar.Enabled = false;
            }
            RepositionControls();
        }
	}
}
