/*
 * Pops up an IntRangeControl just below a cell and writes the edited range back into a Property.
 * Parent must be set before EditRect. Setting EditProperty loads the current range into the
 * control, and Edit shows and focuses it. When the control loses activation, Completed is raised
 * with uncancelled arguments. Close then copies the control's range into the property and disposes
 * the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
    /// <summary>
    /// Summary description for IntRangeEditor.
    /// </summary>
    public class IntRangeEditor : ITypeEditor
	{
		IntRangeControl m_EditControl;
		Rectangle m_EditRect;
		Property	m_EditProperty;
		Control     m_Parent;

		float	m_fControlStep;

		public IntRangeEditor()
		{
			m_EditControl = new IntRangeControl();
			m_EditControl.Deactivate += new EventHandler(EditingDone);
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
				// Converts the cell rectangle to screen coordinates so the popup's top-left sits
				// at the cell's bottom-left; e.g. a cell spanning screen y 100 to 120 puts Top at
				// 120.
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

				// With no current value the control keeps the range it already has; any non-null
				// Value must be an IntRange for the cast.
				if(m_EditProperty.Value != null)
				{
					this.m_EditControl.Range = (IntRange) m_EditProperty.Value;
				}
			}
		}

		#endregion

		#region ControlStep ( don't need to override )

		public float ControlStep
		{
			get
			{
				return m_fControlStep;
			}
			set
			{
				m_fControlStep = value;
			}
		}

		#endregion

		public event CancelEventHandler Completed;

		protected virtual void ExtractControlValue()
		{
			// The existing IntRange object is changed in place rather than replaced, so holders
			// sharing that object see the new Min and Max.
			// With no existing IntRange to update, the control's range becomes the value.
			if ( EditProperty.Value == null )
			{
				EditProperty.Value = m_EditControl.Range;
				return;
			}
			IntRange ir = (IntRange) EditProperty.Value;
			ir.Min = m_EditControl.Range.Min;
			ir.Max = m_EditControl.Range.Max;
    	}

        private void EditingDone( object sender, EventArgs args )
		{
			if ( Completed != null )
			{
				Completed( this, new CancelEventArgs() );
			}
		}
        
		public void Close()
		{
			ExtractControlValue();
			m_EditControl.Dispose();
		}

	} // class IntRangeEditor

} // namespace
