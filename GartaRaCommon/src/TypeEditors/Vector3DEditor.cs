/*
 * Pops up a Vector3DControl below a cell to edit a Vector3D Property, with the three fields edited
 * independently. Return or Escape in any field raises Completed, Escape with cancelled arguments,
 * and losing activation raises it uncancelled. Persist starts true, Return sets it true and Escape
 * false, and Close writes the control's value into the property only while it is true, then
 * disposes the control.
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
	/// Summary description for Vector3DEditor.
	/// </summary>
	public class Vector3DEditor : ITypeEditor
	{
		Vector3DControl m_EditControl;
		Rectangle m_EditRect;
		Property	m_EditProperty;
		Control     m_Parent;
		private bool m_bPersist = true;

		public Vector3DEditor()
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
				// Needs Parent set first; e.g. a cell at screen x 40, y 100 to 120 puts the
				// popup's Left at 40 and Top at 120.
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

				// A null Value leaves the control as it is; any other Value must be a Vector3D for
				// the cast.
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
			// False only after Escape, so a cancelled edit leaves the property's value unchanged.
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
            // Keys other than Return and Escape are left for the text box to handle and raise no
            // event.
            if ( args.KeyChar == 13 ) // Return
            {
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
                args.Handled = true;
                if ( Completed != null )
                {
                    Completed( this, new CancelEventArgs( bCancelled ) );
                }
            }

        }
	} // class Vector3DEditor

} // namespace GartaRa.Common.TypeEditors
