/*
 * A user control that pairs a text box filling the space with a '...' button docked right.
 * Clicking the button opens an OpenFileDialog or a SaveFileDialog, chosen at construction, and
 * copies the chosen file name into the text box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;


namespace GartaRa.Common.TypeEditors
{
    public class FileEditorControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Filter in FileDialog format as description|pattern pairs; the default lists all files.
        /// </summary>
        string m_sFilter = "All files(*.*)|*.*";

        private System.Windows.Forms.Button FileLaunchButton;
        private System.Windows.Forms.TextBox FileNameTB;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
    

		/// <summary>
		/// False when built with the parameterless constructor, which gives an open dialog.
		/// </summary>
		bool m_bSaveDialog;

        public FileEditorControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            FileLaunchButton.BackColor = SystemColors.Control;
        }

		public FileEditorControl( bool bSaveDialog ) : this()
		{
			m_bSaveDialog = bSaveDialog;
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



        private void InitializeComponent()
        {
			this.FileLaunchButton = new System.Windows.Forms.Button();
			this.FileNameTB = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// FileLaunchButton
			// 
			this.FileLaunchButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.FileLaunchButton.Location = new System.Drawing.Point(208, 0);
			this.FileLaunchButton.Name = "FileLaunchButton";
			this.FileLaunchButton.Size = new System.Drawing.Size(24, 24);
			this.FileLaunchButton.TabIndex = 0;
			this.FileLaunchButton.Text = "...";
			this.FileLaunchButton.Click += new System.EventHandler(this.FileLaunchButton_Click);
			// 
			// FileNameTB
			// 
			this.FileNameTB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FileNameTB.Name = "FileNameTB";
			this.FileNameTB.Size = new System.Drawing.Size(208, 20);
			this.FileNameTB.TabIndex = 1;
			this.FileNameTB.Text = "textBox1";
			// 
			// UserControl1
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.FileNameTB,
																		  this.FileLaunchButton});
			this.Name = "UserControl1";
			this.Size = new System.Drawing.Size(232, 24);
			this.ResumeLayout(false);

		}


		public System.Windows.Forms.TextBox TextBox
		{
			get
			{
				return FileNameTB;
			}
		}

		public Button Button
		{
			get
			{
				return FileLaunchButton;
			}
		}

		public string FilenameFilter
		{
			get { return m_sFilter; }
			set { m_sFilter = value; }
		}

		private void FileLaunchButton_Click(object sender, System.EventArgs e)
		{
			FileDialog dialog;

			if (m_bSaveDialog)
			{
				dialog = new SaveFileDialog();
			}
			else
			{
				dialog = new OpenFileDialog();
			}

			// FileDialog checks the filter format, and a malformed filter throws ArgumentException
			// here.
			dialog.Filter = m_sFilter;

			// Cancelling the dialog leaves the text box unchanged.
			if ( dialog.ShowDialog( this ) == DialogResult.OK )
			{
				FileNameTB.Text = dialog.FileName;
			}
		}

    }
}
