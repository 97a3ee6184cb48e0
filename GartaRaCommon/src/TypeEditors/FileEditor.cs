/*
 * Edits a file-path property with a FileEditorControl: a borderless text box plus a browse button
 * that opens an open or save dialog. Setting EditProperty shows the value's ToString in the text
 * box, or an empty string for null. Close always stores the text box contents back as a string and
 * disposes the control. The constructors choose the dialog kind, open by default, and an optional
 * filter.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Common.Controls;



namespace GartaRa.Common.TypeEditors
{
	public class FileEditor : ITypeEditor
	{
		public FileEditor()
		{
			m_EditControl = new FileEditorControl( false );
			m_EditControl.TextBox.BorderStyle = BorderStyle.None;
		}

		public FileEditor( bool bSaveDialog )
		{
			m_EditControl = new FileEditorControl( bSaveDialog );
			m_EditControl.TextBox.BorderStyle = BorderStyle.None;
		}

		/// <summary>
		/// Chains to the parameterless constructor, so this filter applies to an open dialog.
		/// </summary>
		public FileEditor( string sFilter ) : this()
		{
			m_EditControl.FilenameFilter = sFilter;
		}

		public FileEditor( bool bSaveDialog, string sFilter ) : this( bSaveDialog )
		{
			m_EditControl.FilenameFilter = sFilter;
		}


		// ITypeEditor implementation
		// --------------------------
		public Control Control
		{
			get
			{
				return m_EditControl;
			}
		}

		public Rectangle EditRect
		{
			get
			{
				return m_EditRect;
			}
			set
			{
				m_EditRect = value;
				m_EditControl.Left = m_EditRect.Left;
				m_EditControl.Top = m_EditRect.Top;
				m_EditControl.Width = m_EditRect.Width;
				m_EditControl.Height = m_EditRect.Height;
			}
		}

		public Control Parent
		{
			get
			{
				#pragma warning disable 618
				return m_EditControl.Parent;
				#pragma warning restore 618
			}
			set
			{
				#pragma warning disable 618
				m_EditControl.Parent = value;
				#pragma warning restore 618
			}
		}

		public void Edit()
		{
			m_EditControl.Show();
			m_EditControl.Focus();
		}

		public Controls.Property EditProperty
		{
			get
			{
				return m_EditProperty;
			}
			set
			{
				m_EditProperty = value;
				if (m_EditProperty.Value != null)
				{
					m_EditControl.TextBox.Text = m_EditProperty.Value.ToString();
				}
				else
				{
					m_EditControl.TextBox.Text = "";
				}

			}
		}

		public event System.ComponentModel.CancelEventHandler Completed;


		/// <summary>
		/// Virtual so a subclass can convert the text before storing it; the base stores the raw
		/// string, even when it is empty.
		/// </summary>
		protected virtual void ExtractControlValue()
		{
			EditProperty.Value = m_EditControl.TextBox.Text;
		}

		public void Close()
		{
			ExtractControlValue();
			m_EditControl.Dispose();
		}

		Rectangle		m_EditRect;
		Controls.Property	m_EditProperty;

		FileEditorControl m_EditControl = null;
		

	}
}
