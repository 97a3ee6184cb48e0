/*
 * Base for editors that edit a property as text in a borderless TextBox. Setting EditProperty
 * stores it and has the subclass fill in the text, and Edit selects all the text, then shows and
 * focuses the box. Enter sets Persist and raises Completed uncancelled, while Escape clears
 * Persist and raises it cancelled. Close writes back through ExtractControlValues only if Persist
 * is true, then disposes the box.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using GartaRa.Common.Controls;


namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Base class for TextBox based TypeEditors.
	/// </summary>
	public abstract class TextBoxEditorBase 
	{
		public TextBoxEditorBase()
		{
			m_EditControl = new TextBox();
			m_EditControl.BorderStyle = BorderStyle.None;

            m_EditControl.KeyPress += new KeyPressEventHandler(EditControl_KeyPress);
		}


		// ITypeEditor implementation
		// --------------------------
		public System.Windows.Forms.Control Control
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

		public System.Windows.Forms.Control Parent
		{
			get
			{
				#pragma warning disable 618
				return EditControl.Parent;
				#pragma warning restore 618
			}
			set
			{
				#pragma warning disable 618
				EditControl.Parent = value;
				#pragma warning restore 618
			}
		}

		public void Edit( )
		{
			m_EditControl.SelectAll();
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
				PopulateControlValues();
			}
		}


		public event CancelEventHandler Completed;

		/// <summary>
		/// Defaults to true, so Close saves if editing ends without Enter or Escape.
		/// </summary>
		public bool Persist
		{
			get
			{
				return m_bPersist;
			}
			set
			{
				m_bPersist = value;
			}
		}

		public void Close()
		{
			if ( Persist )
			{
				ExtractControlValues();
			}
			EditControl.Dispose();
		}

		protected abstract void PopulateControlValues();
		protected abstract void ExtractControlValues();

		// private event handlers
		// ----------------------
		private void EditControl_KeyPress( object sender, KeyPressEventArgs args )
		{
			bool bEvent = false;
			bool bCancel = false;

			if ( args.KeyChar == '\r' )
			{
				// Resets Persist, so Enter after an earlier Escape still saves.
				Persist = true;
				bEvent = true;
			}
			else if ( args.KeyChar == 27 )
			{
				Persist = false;
				bEvent = true;
				bCancel = true;
			}

			if ( bEvent )
			{
				// Marking the key handled keeps the TextBox from acting on Enter or Escape itself;
				// all other keys are typed normally.
				args.Handled = true;

				if ( Completed != null )
				{
					Completed( this, new CancelEventArgs(bCancel) );
				}
			}

		}




		protected TextBox EditControl
		{
			get
			{
				return m_EditControl;
			}
		}

		Rectangle		m_EditRect;
		Controls.Property			m_EditProperty;
		bool			m_bPersist = true;

		TextBox m_EditControl = null;
	}
}
