/*
 * A user control for editing a shared collection of file path strings, with a text box, a browse
 * button and an Add button on a top panel and a list box filling the rest. Assigning FileList
 * rebuilds the list box from the collection. Adding and deleting then change the collection and
 * the list box together, so that index i means the same entry in both. The browse button shows an
 * OpenFileDialog and puts the chosen file into the text box as a path relative to RelativeRoot.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Common.Collections;

using GartaRa.Tools.SLED.Common;

namespace GartaRa.Tools.SLED.Controls
{
	public class FileListEditor : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.ListBox listBoxFiles;
		private System.Windows.Forms.TextBox textFilename;
		private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.Button buttonFileNavigate;
		
		/// <summary>
		/// The caller's own collection, and edits go straight into it. It must be assigned before
		/// Add or Delete is used, since both call into it directly.
		/// </summary>
		private StringCollection m_FileList;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// Base directory handed to FileHelper.CreateSimpleRelativePath when browsing; it is empty
		/// until set.
		/// </summary>
		private string m_sRelativeRoot = string.Empty;
		/// <summary>
		/// Dialog used by the browse button. If none is assigned, one is created on the first
		/// browse and kept for later ones.
		/// </summary>
		private OpenFileDialog m_OpenDialog = null;

		public FileListEditor()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public StringCollection FileList
		{
			get { return m_FileList; }
			// Setting the collection immediately rebuilds the list box and clears the text box.
			set { m_FileList = value; PopulateControls(); }
		}
		
		public string RelativeRoot
		{
			get { return m_sRelativeRoot; }
			set { m_sRelativeRoot = value; }
		}
		
		public OpenFileDialog OpenDialog
		{
			get { return m_OpenDialog; }
			set { m_OpenDialog = value; }
		}
		
		/// <summary>
		/// Copies the entries in collection order so list box index i matches collection index i. A
		/// null collection leaves the list box empty.
		/// </summary>
		private void PopulateControls()
		{
			listBoxFiles.Items.Clear();
			if(FileList != null)
			{
				foreach(string s in FileList)
					listBoxFiles.Items.Add(s);
			}				
			textFilename.Clear();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
				components.Dispose();

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.panelTop = new System.Windows.Forms.Panel();
			this.buttonAdd = new System.Windows.Forms.Button();
			this.textFilename = new System.Windows.Forms.TextBox();
			this.listBoxFiles = new System.Windows.Forms.ListBox();
			this.buttonFileNavigate = new System.Windows.Forms.Button();
			this.panelTop.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelTop
			// 
			this.panelTop.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.buttonFileNavigate,
                                                                                   this.buttonAdd,
                                                                                   this.textFilename});
			this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelTop.Name = "panelTop";
			this.panelTop.Size = new System.Drawing.Size(304, 40);
			this.panelTop.TabIndex = 0;
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(240, 8);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(56, 23);
			this.buttonAdd.TabIndex = 1;
			this.buttonAdd.Text = "Add";
			this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
			// 
			// textFilename
			// 
			this.textFilename.Location = new System.Drawing.Point(8, 8);
			this.textFilename.Name = "textFilename";
			this.textFilename.Size = new System.Drawing.Size(200, 20);
			this.textFilename.TabIndex = 0;
			this.textFilename.Text = "";
			// 
			// listBoxFiles
			// 
			this.listBoxFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxFiles.Location = new System.Drawing.Point(0, 40);
			this.listBoxFiles.Name = "listBoxFiles";
			this.listBoxFiles.Size = new System.Drawing.Size(304, 82);
			this.listBoxFiles.TabIndex = 1;
			this.listBoxFiles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBoxFiles_KeyDown);
			// 
			// buttonFileNavigate
			// 
			this.buttonFileNavigate.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.World, ((System.Byte)(0)));
			this.buttonFileNavigate.Location = new System.Drawing.Point(208, 8);
			this.buttonFileNavigate.Name = "buttonFileNavigate";
			this.buttonFileNavigate.Size = new System.Drawing.Size(24, 24);
			this.buttonFileNavigate.TabIndex = 2;
			this.buttonFileNavigate.Text = "...";
			this.buttonFileNavigate.Click += new System.EventHandler(this.buttonFileNavigate_Click);
			// 
			// FileListEditor
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.listBoxFiles,
																		  this.panelTop});
			this.Name = "FileListEditor";
			this.Size = new System.Drawing.Size(304, 128);
			this.panelTop.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Appends the same text to both sides so their indices stay matched. Empty text is added
		/// as it is.
		/// </summary>
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			// Add to the list box the text box value, and add it to the collection..
			FileList.Add( textFilename.Text );
			listBoxFiles.Items.Add( textFilename.Text );
			textFilename.Clear();
		}

		private void listBoxFiles_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// If they hit delete in the listbox, delete that item..
			if ( e.KeyCode == Keys.Delete && listBoxFiles.SelectedIndex > -1 )
			{
				// The collection entry is removed first, while SelectedIndex still points at the
				// item; removing from the list box first would change SelectedIndex.
				FileList.RemoveAt( listBoxFiles.SelectedIndex );
				listBoxFiles.Items.RemoveAt( listBoxFiles.SelectedIndex );
			}
		}

        private void buttonFileNavigate_Click(object sender, System.EventArgs e)
        {
            // The dialog is created lazily and then reused, so a host-supplied dialog keeps its
            // own settings.
            if( OpenDialog == null )
                OpenDialog = new OpenFileDialog();

            if ( OpenDialog.ShowDialog() == DialogResult.OK )
                textFilename.Text = FileHelper.CreateSimpleRelativePath( OpenDialog.FileName, RelativeRoot );
        }
	}
}
