/*
 * A form shows logic node errors and warnings as list rows, with a header label counting each
 * kind, and double-clicking a row selects the offending node in the main logic view. SetErrorList
 * replaces both the rows and the stored collection, adding rows in collection order so that a row
 * index is also an index into m_kErrorList. ClearErrorList resets the rows, the collection and the
 * label to zero counts.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Common;
using GartaRa.Tools.SLED.Diagnostics;
using GartaRa.Tools.SLED.Data.Logic;
namespace GartaRa.Tools.SLED.Dialogs.Logic
{
	/// <summary>
	/// Summary description for LogicErrorDlg.
	/// </summary>
	public class LogicErrorDlg : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Label warningLabel;

        private System.Windows.Forms.ListBox errorListBox;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Starting with the Empty collection gives the double-click handler a non-null collection
        /// even before any list is set.
        /// </summary>
        private Diagnostics.NodeErrorCollection m_kErrorList = NodeErrorCollection.Empty;

        public LogicErrorDlg()
		{
			InitializeComponent();
            warningLabel.Text = "Tasks: 0 errors and 0 warnings ";
            warningLabel.Visible = true;
		}



        public LogicErrorDlg(GartaRa.Tools.SLED.Diagnostics.NodeErrorCollection kErrorList)
		{
			InitializeComponent();
			SetErrorList( kErrorList );
		}

        public void ClearErrorList()
        {
            warningLabel.Text = "Tasks: 0 errors and 0 warnings ";
            errorListBox.Items.Clear();
            m_kErrorList = NodeErrorCollection.Empty;
        }

        public void SetErrorList(NodeErrorCollection kErrorList)
        {
            errorListBox.Items.Clear();
            // The collection is kept so that a row index can be mapped back to its Error and node.
            m_kErrorList = kErrorList;
            int errors = 0;
            int warnings = 0;
            foreach (Error s in kErrorList)
            {
                // Severities at or below C_Error count as errors and all others as warnings; e.g.
                // two errors and one warning show as "Tasks: 2 errors and 1 warnings".
                if (s.Severity <= Error.SeverityType.C_Error)
                {
                    errors++;
                }
                else
                {
                    warnings++;
                }
                errorListBox.Items.Add(s.ToString());
            }

            // With an empty collection the label keeps its previous text; only ClearErrorList
            // resets it to zero counts.
            if (m_kErrorList.Count > 0)
            {
                warningLabel.Text = "Tasks: " + errors + " errors and " + warnings + " warnings ";

                if (errors > 0)
                {
                    // The extra line appears only when at least one error is present, not for
                    // warnings alone.
                    warningLabel.Text += "\n Please fix before continuing";
                }
                warningLabel.Visible = true;
            }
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
			this.errorListBox = new System.Windows.Forms.ListBox();
			this.warningLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// errorListBox
			// 
			this.errorListBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.errorListBox.HorizontalExtent = 800;
			this.errorListBox.ItemHeight = 15;
			this.errorListBox.Location = new System.Drawing.Point(0, 32);
			this.errorListBox.Name = "errorListBox";
			this.errorListBox.Size = new System.Drawing.Size(640, 184);
			this.errorListBox.TabIndex = 0;
			this.errorListBox.DoubleClick += new System.EventHandler(this.errorListBox_DoubleClick);
			// 
			// warningLabel
			// 
			this.warningLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.warningLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.warningLabel.Name = "warningLabel";
			this.warningLabel.Size = new System.Drawing.Size(352, 26);
			this.warningLabel.TabIndex = 1;
			this.warningLabel.Text = "Tasks:";
			this.warningLabel.Visible = false;
			// 
			// LogicErrorDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.AutoScroll = true;
			this.AutoScrollMargin = new System.Drawing.Size(5, 5);
			this.AutoScrollMinSize = new System.Drawing.Size(450, 175);
			this.ClientSize = new System.Drawing.Size(608, 221);
			this.Controls.Add(this.warningLabel);
			this.Controls.Add(this.errorListBox);
			this.Name = "LogicErrorDlg";
			this.Text = "Debug TaskList:";
			this.ResumeLayout(false);
		}
		#endregion

        private void errorListBox_DoubleClick(object sender, System.EventArgs e)
        {
            if (m_kErrorList != null)
            {
                try
                {
                    // SelectedIndex is the row index, which matches the collection index because
                    // rows were added in order.
                    if (m_kErrorList[errorListBox.SelectedIndex] != null)
                    {
                        BasicNode selNode = m_kErrorList[errorListBox.SelectedIndex].Node;
                        MainForm.theForm.LogicView.SelectNode(selNode);
                    }
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    // When the lookup throws ArgumentOutOfRangeException, the first entry's node
                    // is selected instead, provided the collection is not empty.
                    if (m_kErrorList.Count > 0)
                    {
                        BasicNode selNode = m_kErrorList[0].Node;
                        MainForm.theForm.LogicView.SelectNode(selNode);
                    }
                    Console.WriteLine("exception in errorListBox_DoubleClick");
                    Console.WriteLine(ex.ToString());
                }
            }
        }
	}
}
