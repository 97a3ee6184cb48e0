/*
 * A property type editor for int upgrade flags. The editor owns a control that holds the flag and
 * a "..." button. The button opens UpgradeFlagDialog seeded with the flag; on OK it stores the
 * result and calls the editor's Close. Close writes the flag back to an int property and disposes
 * the control. EditRect places the control, and EditProperty loads the starting value, with null
 * read as 0.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Controls.TypeEditors
{
	/// <summary>
	/// Summary description for UpgradeFlagEditor.
	/// </summary>
	public class UpgradeFlagEditor : ITypeEditor
	{
		private UpgradeFlagEditorControl m_EditControl = null;
		private Rectangle m_EditRect;
		private Property m_EditProperty;
        
		public UpgradeFlagEditor()
		{
			m_EditControl = new UpgradeFlagEditorControl( this );
		}

		public Control Control
		{
			get { return m_EditControl; }
		}

		public Rectangle EditRect
		{
			get { return m_EditRect; }
			set
			{
				// Copies each edge of the rectangle onto the control, so the control covers
				// exactly that area.
				m_EditRect = value;
				m_EditControl.Left = m_EditRect.Left;
				m_EditControl.Top = m_EditRect.Top;
				m_EditControl.Width = m_EditRect.Width;
				m_EditControl.Height = m_EditRect.Height;
			}
		}

		public Control Parent
		{
			get { return m_EditControl.Parent; }
			set { m_EditControl.Parent = value; }
		}

		public void Edit()
		{
			m_EditControl.Show();
			m_EditControl.Focus();
		}

		public Property EditProperty
		{
			get{return m_EditProperty;}
			set
			{
				m_EditProperty = value;
				// Properties that are not int leave the control's previous flag unchanged.
				if ( value.Type == typeof( int ) )
				{
					if(value.Value == null)
					{
						m_EditControl.UpgradeFlag = 0;
						return;
					}
					m_EditControl.UpgradeFlag = (int)value.Value;
				}
			}
		}

		public event CancelEventHandler Completed;

		public void Close()
		{
			// The value is written back only for int properties. The control is then disposed, so
			// the editor's control is not usable after Close.
			if ( m_EditProperty.Type == typeof( int ) )
			{
				m_EditProperty.Value = m_EditControl.UpgradeFlag;
			}

			m_EditControl.Dispose();
		}
	}

	public class UpgradeFlagEditorControl : UserControl
	{
        private System.Windows.Forms.Button UpgradeFlagsLaunchButton;
		UpgradeFlagEditor m_kEditor = null;
		int m_iFlag;

		private System.ComponentModel.Container components = null;

		public UpgradeFlagEditorControl(UpgradeFlagEditor kEditor)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_kEditor = kEditor;
		}

		public int UpgradeFlag
		{
			get { return m_iFlag; }
			set { m_iFlag = value; }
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
			this.UpgradeFlagsLaunchButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// UpgradeFlagsLaunchButton
			// 
			this.UpgradeFlagsLaunchButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.UpgradeFlagsLaunchButton.Name = "UpgradeFlagsLaunchButton";
			this.UpgradeFlagsLaunchButton.Size = new System.Drawing.Size(24, 24);
			this.UpgradeFlagsLaunchButton.TabIndex = 0;
			this.UpgradeFlagsLaunchButton.Text = "...";
			this.UpgradeFlagsLaunchButton.Click += new System.EventHandler(this.UpgradeFlagsLaunchButton_Click);
			// 
			// UpgradeFlagsEditorControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.UpgradeFlagsLaunchButton});
			this.Name = "UpgradeFlagsEditorControl";
			this.Size = new System.Drawing.Size(160, 24);
			this.ResumeLayout(false);

		}
		#endregion

		private void UpgradeFlagsLaunchButton_Click(object sender, System.EventArgs e)
		{
			// The dialog starts from the stored flag; Cancel leaves both the flag and the property
			// unchanged.
			UpgradeFlagDialog kDialog = new UpgradeFlagDialog(m_iFlag);
			if(DialogResult.OK == kDialog.ShowDialog(GartaRa.Tools.SLED.MainForm.theForm) )
			{
				UpgradeFlag = kDialog.UpgradeFlag;
				// Calling Close here commits the value to the property as soon as the dialog is
				// accepted.
				if ( m_kEditor != null )
					m_kEditor.Close();
                
			}
		}
	}
}
