/*
 * Shows a two-tab dialog for editing variables: the active document's local variables and the
 * application's global variables. Each time the dialog becomes visible, both lists are rebuilt
 * from their collections. Selecting a row copies its values into the edit boxes, and the buttons
 * write the box contents back and rebuild the lists. Locals are added, overwritten or removed by
 * name. Globals can only be renamed or redescribed by their position, and each global edit is
 * saved straight away with Save.
 */
namespace GartaRa.Tools.SLED.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using GartaRa.Tools.SLED.Data;

    public class VariablesDlg : Form
    {
        private TabControl tabVariables;
        private TabPage tabLocals;
        private TabPage tabGlobals;
        private Panel panel1;
        /// <summary>
        /// The text in this box is the key that both the Add and the Remove handlers look up with
        /// IndexOfByName.
        /// </summary>
        private TextBox LocalVarNameBox;
        private TextBox LocalVarDescBox;
        private ColumnHeader LocalsHeaderName;
        private ColumnHeader LocalsHeaderDescription;
        private ListView LocalVariableList;
        private Button buttonAddLocal;
        private Button buttonRemoveLocal;
        private ListView GlobalVariableList;
        private Panel panel2;
        private ColumnHeader GlobalsHeaderNumber;
        private ColumnHeader GlobalsHeaderName;
        private ColumnHeader GlobalsHeaderDescription;
        private TextBox GlobalVarNameBox;
        private TextBox GlobalVarDescBox;
        private Button buttonUpdateGlobal;
        /// <summary>
        /// This box is read-only and is filled only from a selected global row. It holds the number
        /// that the Update handler parses back into a position.
        /// </summary>
        private TextBox GlobalVarIdxBox;
        private System.ComponentModel.Container components = null;

        public VariablesDlg()
        {
            InitializeComponent();
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            // Both lists are rebuilt on every show, because the active document may have changed
            // while the dialog was hidden.
            if (Visible)
            {
                if (MainForm.ActiveSLEDDoc == null)
                {
                    // Only the local buttons depend on an open document. The global Update button
                    // stays enabled.
                    EnableControls(false);
                }
                else
                {
                    EnableControls(true);
                }
                RefreshLocalVariableList();
                RefreshGlobalVariableList();
            }
        }

        /// <summary>
        /// The Add and Remove handlers both use MainForm.ActiveSLEDDoc without checking it, so they
        /// rely on these buttons being disabled while it is null. This state is set only when the
        /// dialog becomes visible.
        /// </summary>
        protected void EnableControls(bool bState)
        {
            this.buttonAddLocal.Enabled = bState;
            this.buttonRemoveLocal.Enabled = bState;
        }

        protected void RefreshLocalVariableList()
        {
            // With no active document the list is cleared and stays empty.
            LocalVariableList.Items.Clear();
            if (MainForm.ActiveSLEDDoc != null)
            {
                foreach (Variable var in MainForm.ActiveSLEDDoc.Variables)
                {
                    AddVariableToLocalList(var);
                }
            }
        }

        protected void RefreshGlobalVariableList()
        {
            GlobalVariableList.Items.Clear();

            // Rows are numbered in enumeration order. The update handler uses that number as an
            // indexer, so the two orders must stay the same.
            int index = 0;
            foreach (Variable var in App.GlobalVariables)
            {
                AddVariableToGlobalList(index, var);
                index++;
            }
        }

        /// <summary>
        /// ListViewItem.Text is sub-item 0, so the columns are the name and then the description.
        /// The local selection handler reads them in this order.
        /// </summary>
        private void AddVariableToLocalList(Variable var)
        {
            ListViewItem item = new ListViewItem();
            item.Text = var.Name;
            item.SubItems.Add(var.Description);

            LocalVariableList.Items.Add(item);
        }

        private void AddVariableToGlobalList(int index, Variable var)
        {
            ListViewItem item = new ListViewItem();
            // The position becomes the first column. For example, the third global is shown as
            // "2", which the Update handler later parses back to 2.
            item.Text = index.ToString();
            item.SubItems.Add(var.Name);
            item.SubItems.Add(var.Description);

            GlobalVariableList.Items.Add(item);
        }

        /// <summary>
        /// Only the local name and description boxes are cleared. The global boxes keep their text.
        /// </summary>
        private void ClearTextInputBoxes()
        {
            this.LocalVarDescBox.Text = string.Empty;
            this.LocalVarNameBox.Text = string.Empty;
        }

        /// <summary>
        /// Designer components are released only when disposing is true. Base disposal runs in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabVariables = new System.Windows.Forms.TabControl();
            this.tabLocals = new System.Windows.Forms.TabPage();
            this.LocalVariableList = new System.Windows.Forms.ListView();
            this.LocalsHeaderName = new System.Windows.Forms.ColumnHeader();
            this.LocalsHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.LocalVarDescBox = new System.Windows.Forms.TextBox();
            this.LocalVarNameBox = new System.Windows.Forms.TextBox();
            this.buttonAddLocal = new System.Windows.Forms.Button();
            this.buttonRemoveLocal = new System.Windows.Forms.Button();
            this.tabGlobals = new System.Windows.Forms.TabPage();
            this.GlobalVariableList = new System.Windows.Forms.ListView();
            this.GlobalsHeaderNumber = new System.Windows.Forms.ColumnHeader();
            this.GlobalsHeaderName = new System.Windows.Forms.ColumnHeader();
            this.GlobalsHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.panel2 = new System.Windows.Forms.Panel();
            this.buttonUpdateGlobal = new System.Windows.Forms.Button();
            this.GlobalVarDescBox = new System.Windows.Forms.TextBox();
            this.GlobalVarNameBox = new System.Windows.Forms.TextBox();
            this.GlobalVarIdxBox = new System.Windows.Forms.TextBox();
            this.tabVariables.SuspendLayout();
            this.tabLocals.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabGlobals.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabVariables
            // 
            this.tabVariables.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.tabLocals,
                                                                                       this.tabGlobals});
            this.tabVariables.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabVariables.Name = "tabVariables";
            this.tabVariables.SelectedIndex = 0;
            this.tabVariables.Size = new System.Drawing.Size(490, 415);
            this.tabVariables.TabIndex = 5;
            this.tabVariables.SelectedIndexChanged += new System.EventHandler(this.LocalVariableList_SelectedIndexChanged);
            // 
            // tabLocals
            // 
            this.tabLocals.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.LocalVariableList,
                                                                                    this.panel1});
            this.tabLocals.Location = new System.Drawing.Point(4, 22);
            this.tabLocals.Name = "tabLocals";
            this.tabLocals.Size = new System.Drawing.Size(482, 389);
            this.tabLocals.TabIndex = 0;
            this.tabLocals.Text = "Mission Locals";
            // 
            // LocalVariableList
            // 
            this.LocalVariableList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                                this.LocalsHeaderName,
                                                                                                this.LocalsHeaderDescription});
            this.LocalVariableList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LocalVariableList.FullRowSelect = true;
            this.LocalVariableList.MultiSelect = false;
            this.LocalVariableList.Name = "LocalVariableList";
            this.LocalVariableList.Size = new System.Drawing.Size(482, 333);
            this.LocalVariableList.TabIndex = 6;
            this.LocalVariableList.View = System.Windows.Forms.View.Details;
            this.LocalVariableList.SelectedIndexChanged += new System.EventHandler(this.LocalVariableList_SelectedIndexChanged);
            // 
            // LocalsHeaderName
            // 
            this.LocalsHeaderName.Text = "Name";
            this.LocalsHeaderName.Width = 100;
            // 
            // LocalsHeaderDescription
            // 
            this.LocalsHeaderDescription.Text = "Description";
            this.LocalsHeaderDescription.Width = 370;
            // 
            // panel1
            // 
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.LocalVarDescBox,
                                                                                 this.LocalVarNameBox,
                                                                                 this.buttonAddLocal,
                                                                                 this.buttonRemoveLocal});
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 333);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(482, 56);
            this.panel1.TabIndex = 5;
            // 
            // LocalVarDescBox
            // 
            this.LocalVarDescBox.Location = new System.Drawing.Point(104, 8);
            this.LocalVarDescBox.Name = "LocalVarDescBox";
            this.LocalVarDescBox.Size = new System.Drawing.Size(368, 20);
            this.LocalVarDescBox.TabIndex = 1;
            this.LocalVarDescBox.Text = "";
            // 
            // LocalVarNameBox
            // 
            this.LocalVarNameBox.Location = new System.Drawing.Point(0, 8);
            this.LocalVarNameBox.Name = "LocalVarNameBox";
            this.LocalVarNameBox.Size = new System.Drawing.Size(104, 20);
            this.LocalVarNameBox.TabIndex = 0;
            this.LocalVarNameBox.Text = "";
            // 
            // buttonAddLocal
            // 
            this.buttonAddLocal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.buttonAddLocal.Location = new System.Drawing.Point(368, 32);
            this.buttonAddLocal.Name = "buttonAddLocal";
            this.buttonAddLocal.Size = new System.Drawing.Size(48, 24);
            this.buttonAddLocal.TabIndex = 2;
            this.buttonAddLocal.Text = "Add";
            this.buttonAddLocal.Click += new System.EventHandler(this.buttonAddLocal_Click);
            // 
            // buttonRemoveLocal
            // 
            this.buttonRemoveLocal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.buttonRemoveLocal.Location = new System.Drawing.Point(416, 32);
            this.buttonRemoveLocal.Name = "buttonRemoveLocal";
            this.buttonRemoveLocal.Size = new System.Drawing.Size(56, 24);
            this.buttonRemoveLocal.TabIndex = 3;
            this.buttonRemoveLocal.Text = "Remove";
            this.buttonRemoveLocal.Click += new System.EventHandler(this.buttonRemoveLocal_Click);
            // 
            // tabGlobals
            // 
            this.tabGlobals.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this.GlobalVariableList,
                                                                                     this.panel2});
            this.tabGlobals.Location = new System.Drawing.Point(4, 22);
            this.tabGlobals.Name = "tabGlobals";
            this.tabGlobals.Size = new System.Drawing.Size(482, 389);
            this.tabGlobals.TabIndex = 1;
            this.tabGlobals.Text = "Game Globals";
            // 
            // GlobalVariableList
            // 
            this.GlobalVariableList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                                 this.GlobalsHeaderNumber,
                                                                                                 this.GlobalsHeaderName,
                                                                                                 this.GlobalsHeaderDescription});
            this.GlobalVariableList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GlobalVariableList.FullRowSelect = true;
            this.GlobalVariableList.MultiSelect = false;
            this.GlobalVariableList.Name = "GlobalVariableList";
            this.GlobalVariableList.Size = new System.Drawing.Size(482, 333);
            this.GlobalVariableList.TabIndex = 0;
            this.GlobalVariableList.View = System.Windows.Forms.View.Details;
            this.GlobalVariableList.SelectedIndexChanged += new System.EventHandler(this.GlobalVariableList_SelectedIndexChanged);
            // 
            // GlobalsHeaderNumber
            // 
            this.GlobalsHeaderNumber.Text = "#";
            this.GlobalsHeaderNumber.Width = 30;
            // 
            // GlobalsHeaderName
            // 
            this.GlobalsHeaderName.Text = "Name";
            this.GlobalsHeaderName.Width = 100;
            // 
            // GlobalsHeaderDescription
            // 
            this.GlobalsHeaderDescription.Text = "Description";
            this.GlobalsHeaderDescription.Width = 340;
            // 
            // panel2
            // 
            this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.GlobalVarIdxBox,
                                                                                 this.buttonUpdateGlobal,
                                                                                 this.GlobalVarDescBox,
                                                                                 this.GlobalVarNameBox});
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 333);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(482, 56);
            this.panel2.TabIndex = 1;
            // 
            // buttonUpdateGlobal
            // 
            this.buttonUpdateGlobal.Location = new System.Drawing.Point(352, 32);
            this.buttonUpdateGlobal.Name = "buttonUpdateGlobal";
            this.buttonUpdateGlobal.Size = new System.Drawing.Size(120, 24);
            this.buttonUpdateGlobal.TabIndex = 2;
            this.buttonUpdateGlobal.Text = "Update";
            this.buttonUpdateGlobal.Click += new System.EventHandler(this.buttonUpdateGlobal_Click);
            // 
            // GlobalVarDescBox
            // 
            this.GlobalVarDescBox.Location = new System.Drawing.Point(128, 8);
            this.GlobalVarDescBox.Name = "GlobalVarDescBox";
            this.GlobalVarDescBox.Size = new System.Drawing.Size(344, 20);
            this.GlobalVarDescBox.TabIndex = 1;
            this.GlobalVarDescBox.Text = "";
            // 
            // GlobalVarNameBox
            // 
            this.GlobalVarNameBox.Location = new System.Drawing.Point(24, 8);
            this.GlobalVarNameBox.Name = "GlobalVarNameBox";
            this.GlobalVarNameBox.Size = new System.Drawing.Size(104, 20);
            this.GlobalVarNameBox.TabIndex = 0;
            this.GlobalVarNameBox.Text = "";
            // 
            // GlobalVarIdxBox
            // 
            this.GlobalVarIdxBox.Location = new System.Drawing.Point(0, 8);
            this.GlobalVarIdxBox.Name = "GlobalVarIdxBox";
            this.GlobalVarIdxBox.ReadOnly = true;
            this.GlobalVarIdxBox.Size = new System.Drawing.Size(24, 20);
            this.GlobalVarIdxBox.TabIndex = 3;
            this.GlobalVarIdxBox.TabStop = false;
            this.GlobalVarIdxBox.Text = "";
            // 
            // VariablesDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(490, 415);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.tabVariables});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VariablesDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Variables";
            this.tabVariables.ResumeLayout(false);
            this.tabLocals.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabGlobals.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void buttonAddLocal_Click(object sender, System.EventArgs e)
        {
            // An empty name is ignored.
            if (LocalVarNameBox.Text.Length < 1)
            {
                return;
            }
            Variable var = null;

            // If the name already exists, that variable's description is overwritten instead of a
            // duplicate being added, so names stay unique in this list.
            int idx = MainForm.ActiveSLEDDoc.Variables.IndexOfByName(LocalVarNameBox.Text);
            if (idx > -1)
            {
                var = MainForm.ActiveSLEDDoc.Variables[idx];
            }
            else
            {
                var = new Variable();
                // The new variable is added before its fields are set. Because var refers to the
                // same object, the assignments below still change the stored entry.
                MainForm.ActiveSLEDDoc.Variables.Add(var);
            }

            var.Name = LocalVarNameBox.Text;
            var.Description = LocalVarDescBox.Text;

            // The whole list is rebuilt, so a new entry and an overwritten one both appear.
            RefreshLocalVariableList();
            ClearTextInputBoxes();
        }

        private void LocalVariableList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Deselecting raises this with no selected items, so the boxes keep their last values.
            if (LocalVariableList.SelectedItems.Count > 0)
            {
                LocalVarNameBox.Text = LocalVariableList.SelectedItems[0].Text;
                // Sub-item 1 is the description, in the column order set by
                // AddVariableToLocalList.
                LocalVarDescBox.Text = LocalVariableList.SelectedItems[0].SubItems[1].Text;
            }
        }

        private void buttonRemoveLocal_Click(object sender, System.EventArgs e)
        {
            // The variable is found by the text in the name box, not by the list selection.
            // Editing the name after selecting a row changes which variable is removed. With no
            // match, nothing changes and the boxes keep their text.
            int idx = MainForm.ActiveSLEDDoc.Variables.IndexOfByName(LocalVarNameBox.Text);
            if (idx > -1)
            {
                MainForm.ActiveSLEDDoc.Variables.RemoveAt(idx);
                RefreshLocalVariableList();
                ClearTextInputBoxes();
            }
        }

        private void GlobalVariableList_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (GlobalVariableList.SelectedItems.Count > 0)
            {
                // The columns are the number, the name and the description, in the order
                // AddVariableToGlobalList builds them.
                GlobalVarIdxBox.Text = GlobalVariableList.SelectedItems[0].SubItems[0].Text;
                GlobalVarNameBox.Text = GlobalVariableList.SelectedItems[0].SubItems[1].Text;
                GlobalVarDescBox.Text = GlobalVariableList.SelectedItems[0].SubItems[2].Text;
            }
        }

        private void buttonUpdateGlobal_Click(object sender, System.EventArgs e)
        {
            // An empty index box means no global row has been picked yet, so there is nothing to
            // update.
            if (GlobalVarIdxBox.Text.Length > 0)
            {
                // The number shown in the first column is the item's position in
                // App.GlobalVariables, so it parses back into the index the row was built from.
                int idx = int.Parse(GlobalVarIdxBox.Text);

                // The stored object is edited in place, and then the whole collection is written
                // with Save. Local edits in this dialog only change the document's collection.
                Variable var = App.GlobalVariables[idx];
                var.Name = GlobalVarNameBox.Text;
                var.Description = GlobalVarDescBox.Text;
                App.GlobalVariables.Save();

                // Rebuilding the list keeps the shown numbers in step with the collection order
                // that the next update depends on.
                RefreshGlobalVariableList();
                ClearTextInputBoxes();
            }
        }
    }
}
