namespace GartaRa.Common.TypeEditors {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using GartaRa.Common.Controls;
	

	/// <summary>
	/// In-place editor that shows the font name and size, with a button that opens a font dialog.
	/// </summary>
	public class FontEditor : ITypeEditor {
		/// <summary>
		/// The control that performs the actual displaying
		/// and editing of data.
		/// </summary>
		private FontEditorControl m_EditControl;
		/// <summary>
		/// The size/location in the parent were we will draw
		/// </summary>
		private Rectangle m_EditRect;
		/// <summary>
		/// The property we are editing.
		/// </summary>
		private Property m_EditProperty;

		
		/// <summary>
		/// Default Ctor, Initilize members
		/// </summary>
		public FontEditor() {
			// Create the Font control we will use for editing
			this.m_EditControl = new FontEditorControl();
		}

		/// <summary>
		/// Returns the control to use for editing.  Properties windows
		/// pivots around this control
		/// </summary>
		public Control Control {
			get{return this.m_EditControl;}
		}

		public Rectangle EditRect {
			get{return this.m_EditRect;}
			set { 
				this.m_EditRect = value;
				// Unlike the range pop-up, the control is placed in the parent's own client
				// coordinates and sized to fill the cell.
				this.m_EditControl.Left = this.m_EditRect.Left;
				this.m_EditControl.Top = this.m_EditRect.Top;
				this.m_EditControl.Width = this.m_EditRect.Width;
				this.m_EditControl.Height = this.m_EditRect.Height;
			}
		}

		public Control Parent{
			// Delegates to the control's own Parent, so setting it adds the control to that
			// parent's child controls.
			get{return this.m_EditControl.Parent;}
			set{this.m_EditControl.Parent = value;}
		}

		public void Edit() {
			// Show the edit control and send focus to it
			this.m_EditControl.Show();
			this.m_EditControl.Focus();
		}

		public Property EditProperty {
			get{return this.m_EditProperty;}
			// The value must be a non-null Font. The cast and the EditFont setter both throw
			// otherwise.
			set { 
				// Remember the value we are editing
				this.m_EditProperty = value;
				
				// Load the current data into the FontEditorControl
				this.m_EditControl.EditFont = (Font)value.Value;
			}
		}

		/// <summary>
		/// Object wants to notify its caller that editing of the property
		/// is done.
		/// </summary>
		public event CancelEventHandler Completed;

		
		/// <summary>
		/// Called when an editor is leaving
		/// </summary>
		public void Close(){
			// Always writes the font back, even when it is unchanged, and does so before the
			// control is disposed.
			m_EditProperty.Value = m_EditControl.EditFont;
			m_EditControl.Dispose();
		}
	}

	/// <summary>
	/// Text box filled with the font description, docked beside a "..." button.
	/// </summary>
	public class FontEditorControl : System.Windows.Forms.UserControl {
		private System.Windows.Forms.Button FontLaunchButton;
		private System.Windows.Forms.TextBox FontNameTB;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		Font m_kEditFont;

		public FontEditorControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Give the button the standard control back color
			this.Button.BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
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
		private void InitializeComponent() {
			this.FontLaunchButton = new System.Windows.Forms.Button();
			this.FontNameTB = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// FontLaunchButton
			// 
			this.FontLaunchButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.FontLaunchButton.Location = new System.Drawing.Point(208, 0);
			this.FontLaunchButton.Name = "FontLaunchButton";
			this.FontLaunchButton.Size = new System.Drawing.Size(24, 24);
			this.FontLaunchButton.TabIndex = 0;
			this.FontLaunchButton.Text = "...";
			this.FontLaunchButton.Click += new System.EventHandler(this.FontLaunchButton_Click);
			// 
			// FontNameTB
			// 
			this.FontNameTB.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.FontNameTB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.FontNameTB.Name = "FontNameTB";
			this.FontNameTB.Size = new System.Drawing.Size(208, 13);
			this.FontNameTB.TabIndex = 1;
			this.FontNameTB.Text = "textBox1";
			// 
			// FontEditorControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.FontNameTB,
																		  this.FontLaunchButton});
			this.Name = "FontEditorControl";
			this.Size = new System.Drawing.Size(232, 24);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Gets or sets the font to be edited
		/// </summary>
		public Font EditFont{
			get { return this.m_kEditFont; }
			set { 
				this.m_kEditFont = value;
				// For example, an 8.25 point Arial font shows as "Arial 8.25".
				this.FontNameTB.Text = value.Name + " " + value.Size.ToString();
			}
		}

		public Button Button{
			get{return FontLaunchButton;}
		}

		private void FontLaunchButton_Click(object sender, System.EventArgs e) {
			FontDialog kFontDialog = new FontDialog();
			// The dialog starts from the current font.
			kFontDialog.Font = this.EditFont;
			kFontDialog.ShowColor = true;
			// A cancelled dialog keeps the previous font.
			if (kFontDialog.ShowDialog(this) == DialogResult.OK) {
				this.EditFont = kFontDialog.Font;
			}
		}
	}
}
