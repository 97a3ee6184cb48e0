/*
 * Shows one statement as a LinkLabel whose text is the statement's ToString, with each Parameter
 * in its grammar chain turned into a clickable link that opens that parameter's dialog. Setting
 * Statement or resizing rebuilds the text, the links and a height for the wrapped text, and
 * Selected switches between highlight and window colours. Clicks go to the StatementListBox two
 * parents up, which owns selection and vertical layout. After a parameter dialog is accepted, that
 * list box is asked to reposition its controls.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla.AI;

namespace GartaRa.Tools.SLED.Controls.Logic
{
	/// <summary>
	/// Summary description for StatementControl.
	/// </summary>
	public class StatementControl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.LinkLabel StatementText;

        /// <summary>
        /// Statement shown by the label; null displays a placeholder text with no links.
        /// </summary>
        private IStatement m_Statement = null;
        private bool       m_bSelected = false;

		public StatementControl()
		{
			InitializeComponent();
            // Goes through the property so the initial window colours are applied to the label.
            Selected = false;
		}

        public IStatement Statement
        {
            get
            {
                return m_Statement;
            }
            set
            {
                m_Statement = value;
                // Text and height are rebuilt together because the height depends on the new
                // text's preferred width.
                OnStatementChanged();
            }
        }

        protected void OnStatementChanged()
        {
            UpdateStatementText();
            UpdateControlHeight();
        }

        private void UpdateControlHeight()
        {
			// Estimates the wrapped line count with integer division: preferred height 15,
			// preferred width 500 and width 216 give 500/216 = 2, plus 1 makes 3 lines, so the
			// height is 15*3+2 = 47.
			Height = StatementText.PreferredHeight * (StatementText.PreferredWidth / Width + 1) + 2;
        }

        // this function takes a specific statement and refreshes the text box
        protected void UpdateStatementText()
        {
            if (Statement == null)
            {
                StatementText.Text = "No statement selected";
                return;
            }

            // The link ranges below are offsets into this text, so they line up only when ToString
            // equals the grammar elements' strings joined in order.
            StatementText.Text = Statement.ToString();
            StatementText.Links.Clear();
                       
            int start = 0;
            int end = 0;

            foreach (object grammar in Statement.GrammarChain)
            {
                string str = Convert.ToString(grammar);
                end = start + str.Length;

                
                // Only Parameter elements become links, and the Parameter itself is stored as
                // LinkData for the click handler; elements "Set ", a parameter shown as "x" and "
                // to 5" give one link at start 4, length 1.
                if (grammar is Parameter)
                {
                    StatementText.Links.Add(start,end-start,grammar);
                }

                // start advances for every element, linked or not, so later offsets keep matching
                // the text.
                start += str.Length;
            }
        }

        public void Reset()
        {
            // Restores the placeholder text and drops the highlight; the list box calls this when
            // it hides a pooled control.
            Statement = null;
            Selected = false;
        }

        // Support dialog processing

        private void UpdateColors()
        {
            // When selected, the link colour follows the text colour so links stay readable on the
            // highlight.
            if (m_bSelected)
            {
                StatementText.BackColor = SystemColors.Highlight;
                StatementText.ForeColor = SystemColors.HighlightText;
                StatementText.LinkColor = SystemColors.HighlightText;
            }
            else
            {
                StatementText.BackColor = SystemColors.Window;
                StatementText.ForeColor = SystemColors.WindowText;
                StatementText.LinkColor = SystemColors.HotTrack;
            }
        }

        public bool Selected
        {
            get
            {
                return m_bSelected;
            }
            set
            {
                m_bSelected = value;
                UpdateColors();
            }
        }
        

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
            this.StatementText = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // StatementText
            // 
            this.StatementText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StatementText.LinkColor = System.Drawing.SystemColors.HotTrack;
            this.StatementText.Name = "StatementText";
            this.StatementText.Size = new System.Drawing.Size(216, 32);
            this.StatementText.TabIndex = 0;
            this.StatementText.Click += new System.EventHandler(this.StatementText_Click);
            this.StatementText.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.StatementText_LinkClicked);
            // 
            // StatementControl
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {this.StatementText});
            this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(0)));
            this.Name = "StatementControl";
            this.Size = new System.Drawing.Size(216, 32);
            this.Resize += new System.EventHandler(this.StatementControl_Resize);
            this.ResumeLayout(false);

		}
		#endregion

        private void StatementText_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            if (e.Link.LinkData is Parameter)
            {
                Parameter param = (Parameter)e.Link.LinkData;
                Form dialog = param.GetDialog();
                if (Statement is Statement)
                {                    
                    string templateName = ((Statement)Statement).Template.Name;
                    
					// Only the "Set AI" template's game-specific parameter gets extra setup: its
					// dialog is told the category name of the GameObject held by the statement's
					// "target" parameter.
					if (templateName.Equals("Set AI") &&
						e.Link.LinkData is GameSpecificParameter)
					{
						try
						{
							Hashtable t = ((Statement)Statement).Parameters;
							ObjectParameter op = (ObjectParameter)t["target"];

							if (op.Item is GameObject)
							{
								GameObject go = (GameObject)op.Item;
								if (go != null)
									((AIParamDlg)dialog).TargetGenus = go.Type.Category.Name;
							}
						}
						catch (InvalidCastException ice)
						{
							// A failed cast of the target parameter or of the dialog ends the
							// click here, before the dialog is shown.
							Console.WriteLine(ice.ToString());
							return;
						}

					}
                }

                // On OK the parameter's text may have changed length, so the text, links and
                // height are rebuilt and the list box restacks the controls below this one.
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    UpdateStatementText();
                    UpdateControlHeight();
                    StatementListBox listBox = (StatementListBox)Parent.Parent;
                    listBox.RepositionControls();
                }
                // Disposed whether the dialog was accepted or cancelled.
                dialog.Dispose();
            }
        }

        private void StatementText_Click(object sender, System.EventArgs e)
        {
            // A click anywhere on the label, links included, asks the enclosing list box to select
            // this control.
            if ((Parent != null) && (Parent.Parent != null) && (Parent.Parent is StatementListBox))
            {
                StatementListBox listBox = (StatementListBox)Parent.Parent;
                listBox.SelectStatementControl(this);
            }
        }

        private void StatementControl_Resize(object sender, System.EventArgs e)
        {
            // A width change alters the wrap count, so the height is recomputed.
            UpdateControlHeight();
        }
	}
}
