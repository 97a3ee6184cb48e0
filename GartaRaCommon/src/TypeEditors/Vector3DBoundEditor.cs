/*
 * Pops up a Vector3DControl below a cell to edit a Vector3D Property; pressing Return in any of
 * the three fields copies that field's text into the other two, giving a uniform vector. Return
 * and Escape each raise Completed, Escape with cancelled arguments, and losing activation raises
 * it uncancelled. Persist is true by default, set true by Return and false by Escape, and Close
 * writes the control's value back only while it is true, then disposes the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Summary description for Vector3DBoundEditor.
	/// </summary>
	public class Vector3DBoundEditor : ITypeEditor
	{
		Vector3DControl m_EditControl;
		Rectangle m_EditRect;
		Property	m_EditProperty;
		Control     m_Parent;
		private bool m_bPersist = true;

		public Vector3DBoundEditor()
		{
			m_EditControl = new Vector3DControl();
			m_EditControl.Deactivate += new EventHandler( EditingDone );
            m_EditControl.TextX.KeyPress += new KeyPressEventHandler( EditControl_KeyPress );
            m_EditControl.TextY.KeyPress += new KeyPressEventHandler( EditControl_KeyPress );
            m_EditControl.TextZ.KeyPress += new KeyPressEventHandler( EditControl_KeyPress );
		}

		public Control Control
		{
			get
			{
				return m_EditControl;
			}
		}

		public Rectangle EditRect
		{
			get { return m_EditRect; }
			set 
			{
				m_EditRect = value;
				// Parent must be set first; the popup's top-left goes to the cell's bottom-left in
				// screen coordinates, e.g. cell y 100 to 120 gives Top 120.
				Rectangle r = m_Parent.RectangleToScreen( m_EditRect );
				m_EditControl.Left = r.Left;
				m_EditControl.Top = r.Bottom;
			}
		}

		public Control Parent
		{
			get{ return m_Parent; }
			set { m_Parent = value; }
		}

		public void Edit()
		{
			((Control) m_EditControl).Show();
			((Control) m_EditControl).Focus();
		}
		
		
		#region EditProperty

		public Property EditProperty
		{
			get
			{
				return m_EditProperty;
			}
			set
			{
				m_EditProperty = value;

				// A null Value leaves the control showing its current vector; otherwise Value must
				// be a Vector3D.
				if(m_EditProperty.Value != null)
				{
					this.m_EditControl.Value = (Vector3D) m_EditProperty.Value;
				}
			}
		}

		#endregion


		public event CancelEventHandler Completed;

		protected virtual void ExtractControlValue()
		{
			EditProperty.Value = m_EditControl.Value;
    	}

        private void EditingDone( object sender, EventArgs args )
		{
			if ( Completed != null )
			{
				Completed( this, new CancelEventArgs() );
			}
		}

		public bool Persist
		{
			get { return m_bPersist; }
			set { m_bPersist = value; }
		}
        
		public void Close()
		{
			// After Escape Persist stays false, so Close skips the write-back even if Deactivate
			// later raised an uncancelled Completed.
			if ( Persist )
			{
				ExtractControlValue();
			}

			m_EditControl.Dispose();
		}

        private void EditControl_KeyPress( object sender, KeyPressEventArgs args )
        {
            bool bHandled = false;
            bool bCancelled = false;
            if ( args.KeyChar == 13 ) // Return
            {
                // Typing 2 in the Y field and pressing Return sets the X and Z fields' text to 2
                // too; the branch is chosen by which text box sent the key.
                if ( ((TextBox)sender).Equals( m_EditControl.TextX ) )
                {
                    m_EditControl.TextY.Text = m_EditControl.TextX.Text;
                    m_EditControl.TextZ.Text = m_EditControl.TextX.Text;
                }
                else if ( ((TextBox)sender).Equals( m_EditControl.TextY ) )
                {
                    m_EditControl.TextX.Text = m_EditControl.TextY.Text;
                    m_EditControl.TextZ.Text = m_EditControl.TextY.Text;
                }
                else if ( ((TextBox)sender).Equals( m_EditControl.TextZ ) )
                {
                    m_EditControl.TextX.Text = m_EditControl.TextZ.Text;
                    m_EditControl.TextY.Text = m_EditControl.TextZ.Text;
                }
                Persist = true;
                bHandled = true;
            }
            else if ( args.KeyChar == 27 ) // Escape
            {
                Persist = false;
                bHandled = true;
                bCancelled = true;
            }
            
            if ( bHandled )
            {
                // Marks the key handled so the text box does not process Return or Escape itself.
                args.Handled = true;
                if ( Completed != null )
                {
                    Completed( this, new CancelEventArgs( bCancelled ) );
                }
            }

        }
	} // class Vector3DBoundEditor

} // namespace GartaRa.Common.TypeEditors
