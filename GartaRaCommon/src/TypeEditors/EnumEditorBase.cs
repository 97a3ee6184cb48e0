/*
 * Base for editors that pick a value from a drop-down-only ComboBox; the class itself does not
 * implement ITypeEditor, so subclasses declare it. Setting EditProperty has the subclass fill the
 * list and select the current value, and Edit shows, focuses and opens the list. Committing a
 * selection raises Completed uncancelled, while Escape clears Persist and raises it cancelled.
 * Close writes back through ExtractControlValues only while Persist is true, then disposes the
 * combo box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{

	public abstract class EnumEditorBase
	{
		public EnumEditorBase()
		{
			m_EditControl = new ComboBox();
			// DropDownList forbids typed text, so the value can only be one of the populated
			// items.
			m_EditControl.DropDownStyle = ComboBoxStyle.DropDownList;
			m_EditControl.SelectionChangeCommitted += new EventHandler( EditControl_SelectionChangeCommitted );
            ((System.Windows.Forms.Control)m_EditControl).KeyPress += new System.Windows.Forms.KeyPressEventHandler(EditControl_KeyPress);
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
				// Raised two pixels relative to the edit rectangle; the other editors use its top
				// unchanged.
				m_EditControl.Top = m_EditRect.Top-2;
				m_EditControl.Width = m_EditRect.Width;
				m_EditControl.Height = m_EditRect.Height;
			}
		}

		public Control Parent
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
			EditControl.Show();
			EditControl.Focus();
			EditControl.DroppedDown = true;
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
                // The options must be in the list before PopulateControlValues selects one, so
                // this order matters.
                PopulateEnumOptions();
				PopulateControlValues();
			}
		}

		public event CancelEventHandler Completed;
		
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

		void EditControl_SelectionChangeCommitted( object sender, EventArgs args )
		{
			if ( Completed != null )
			{
				Completed( this, new CancelEventArgs(false) );
			}
		}

        void EditControl_KeyPress(object sender, KeyPressEventArgs args)
        {
            bool bHandled = false;
            // 27 is the Escape character. Other keys fall through to the combo box, and
            // args.Handled is not set.
            if (args.KeyChar == 27)
            {
                bHandled = true;
                Persist = false;
            }

            if (bHandled)
            {
                if (Completed != null)
                {
                    Completed(this, new CancelEventArgs(true));
                }
            }
        }



		protected abstract void PopulateEnumOptions();
		protected abstract void PopulateControlValues();
		protected abstract void ExtractControlValues();

		protected ComboBox EditControl
		{
			get
			{
				return m_EditControl;
			}
		}

		Rectangle		m_EditRect;
		Controls.Property			m_EditProperty;
		bool			m_bPersist		= true;

		ComboBox m_EditControl = null;

	}

}
