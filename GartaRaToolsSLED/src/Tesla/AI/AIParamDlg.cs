/*
 * Edits a StateMachineCollection passed in as EditObject. When the edit object changes, each
 * machine is wrapped as a statement in m_Statements, which the statement list control displays. On
 * Load the left list is filled with the available state machines, filtered by TargetGenus when it
 * is set. Selecting a machine shows its description and arguments, and double-clicking adds a
 * fresh instance of it. Only OK writes the statements back into the collection. TargetGenus
 * therefore has to be set before the form loads to take effect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Summary description for AIParamDlg.
	/// </summary>
	public class AIParamDlg : GartaRa.Tools.SLED.Dialogs.GameSpecificEditor
	{
		private System.Windows.Forms.ListBox StateMachineList;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.Label ArgumentsLabel;
		private GartaRa.Tools.SLED.Controls.StatementListControl ActiveStateMachineControl;
		private System.Windows.Forms.TextBox Arguments;
        private System.Windows.Forms.TextBox Description;
		private StateMachineCollection AvailableMachines;
        
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// The constructor hands this same collection object to the statement control, so it is
        /// cleared and refilled, never replaced; a new object would no longer be the one the
        /// control displays.
        /// </summary>
        private StateMachineStatementCollection m_Statements = new StateMachineStatementCollection();

        private string m_sTargetGenus = string.Empty;

		public AIParamDlg()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
            // Attach the Statements to the control box
            ActiveStateMachineControl.StatementList = m_Statements;
		}

        protected override void OnEditObjectChanged()
        {
            ExtractData();
        }

        private void ExtractData()
        {
            StateMachineCollection AIList = (StateMachineCollection)EditObject;

            // Empty the current statement list
            m_Statements.Clear();

            // Load from the AI list
            foreach(StateMachine AI in AIList)
            {
                m_Statements.Add(AI.StatementAdapter());
            }
        }

        /// <summary>
        /// Clearing first makes the collection match the statement list exactly, including
        /// removals. Only the OK handler calls this, so closing the dialog any other way leaves
        /// EditObject unchanged.
        /// </summary>
        private void PersistData()
        {
            // Must empty the AI list first before we push back in the data
            StateMachineCollection AIList = (StateMachineCollection)EditObject;
            AIList.Clear();
            
            // Push back the AI Data
            foreach(StateMachineStatement AIStatement in m_Statements)
            {
                AIList.Add(AIStatement.StateMachine);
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

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.StateMachineList = new System.Windows.Forms.ListBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Description = new System.Windows.Forms.TextBox();
            this.Arguments = new System.Windows.Forms.TextBox();
            this.ArgumentsLabel = new System.Windows.Forms.Label();
            this.DescriptionLabel = new System.Windows.Forms.Label();
            this.ActiveStateMachineControl = new GartaRa.Tools.SLED.Controls.StatementListControl();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // StateMachineList
            // 
            this.StateMachineList.Name = "StateMachineList";
            this.StateMachineList.Size = new System.Drawing.Size(312, 212);
            this.StateMachineList.TabIndex = 0;
            this.StateMachineList.DoubleClick += new System.EventHandler(this.StateMachineList_DoubleClick);
            this.StateMachineList.SelectedIndexChanged += new System.EventHandler(this.StateMachineList_SelectedIndexChanged);
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(544, 328);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.Description,
                                                                                    this.Arguments,
                                                                                    this.ArgumentsLabel,
                                                                                    this.DescriptionLabel});
            this.groupBox1.Location = new System.Drawing.Point(320, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(320, 216);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            // 
            // Description
            // 
            this.Description.AcceptsReturn = true;
            this.Description.AcceptsTab = true;
            this.Description.AutoSize = false;
            this.Description.Location = new System.Drawing.Point(8, 36);
            this.Description.Multiline = true;
            this.Description.Name = "Description";
            this.Description.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Description.Size = new System.Drawing.Size(304, 70);
            this.Description.TabIndex = 9;
            this.Description.Text = "Description";
            // 
            // Arguments
            // 
            this.Arguments.AcceptsReturn = true;
            this.Arguments.AcceptsTab = true;
            this.Arguments.AutoSize = false;
            this.Arguments.Location = new System.Drawing.Point(8, 126);
            this.Arguments.Multiline = true;
            this.Arguments.Name = "Arguments";
            this.Arguments.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Arguments.Size = new System.Drawing.Size(304, 80);
            this.Arguments.TabIndex = 8;
            this.Arguments.Text = "arg1, arg2, arg3";
            // 
            // ArgumentsLabel
            // 
            this.ArgumentsLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ArgumentsLabel.Location = new System.Drawing.Point(8, 108);
            this.ArgumentsLabel.Name = "ArgumentsLabel";
            this.ArgumentsLabel.Size = new System.Drawing.Size(100, 16);
            this.ArgumentsLabel.TabIndex = 7;
            this.ArgumentsLabel.Text = "Arguments";
            // 
            // DescriptionLabel
            // 
            this.DescriptionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.DescriptionLabel.Location = new System.Drawing.Point(8, 16);
            this.DescriptionLabel.Name = "DescriptionLabel";
            this.DescriptionLabel.Size = new System.Drawing.Size(100, 15);
            this.DescriptionLabel.TabIndex = 3;
            this.DescriptionLabel.Text = "Description";
            // 
            // ActiveStateMachineControl
            // 
            this.ActiveStateMachineControl.Location = new System.Drawing.Point(0, 224);
            this.ActiveStateMachineControl.Name = "ActiveStateMachineControl";
            this.ActiveStateMachineControl.Size = new System.Drawing.Size(520, 176);
            this.ActiveStateMachineControl.StatementList = null;
            this.ActiveStateMachineControl.TabIndex = 10;
            // 
            // AIParamDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(650, 408);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.ActiveStateMachineControl,
                                                                          this.groupBox1,
                                                                          this.buttonOK,
                                                                          this.StateMachineList});
            this.Name = "AIParamDlg";
            this.Text = "Select AI";
            this.Load += new System.EventHandler(this.AIParamDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region Accessors
        public string TargetGenus
        {
            get { return m_sTargetGenus; }
            set { m_sTargetGenus = value; }
        }
        #endregion

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            PersistData();

            // Set dialog result to complete parent objets dialog result
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// An empty TargetGenus means all available machines are listed.
        /// </summary>
        private void AIParamDlg_Load(object sender, System.EventArgs e)
        {
            // load up data from doc into mode
            if (!m_sTargetGenus.Equals(string.Empty))
            {
                AvailableMachines = AIUtils.GetAvailableStateMachines(MainForm.ActiveSLEDDoc, m_sTargetGenus);
            }
            else
            {
                AvailableMachines = AIUtils.GetAvailableStateMachines(MainForm.ActiveSLEDDoc);
            }

            // Fill it in
            foreach(StateMachine machine in AvailableMachines)
            {
                StateMachineList.Items.Add(machine);
            }
        }

        private void StateMachineList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            StateMachine cur = (StateMachine)StateMachineList.SelectedItem;
            Description.Text = cur.Description;
            
            // Set the argument daje that describes the arguments above
            Arguments.Text = "";
            foreach (AIArg arg in cur.ArgList)
            {
                Arguments.Text += arg.Name + "(" + arg.Type + "): " + arg.Description + ". \r\n";
            }
        }

        private void StateMachineList_DoubleClick(object sender, System.EventArgs e)
        {
            // Upon double clicking on an AI in the list, populate the current statement list box 
	        // with an instance of it
            StateMachine m = (StateMachine)StateMachineList.SelectedItem;
            if (m != null)
            {
                // A new copy is made with CreateInstance so the list entry itself is never added.
                // The same machine can be added more than once.
                StateMachineStatement sm = (StateMachine.CreateInstance(m)).StatementAdapter();
                m_Statements.Add(sm);
            }
        }
    }
}
