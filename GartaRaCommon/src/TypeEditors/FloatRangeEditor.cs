namespace GartaRa.Common.TypeEditors {
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using System.ComponentModel;
	using GartaRa.Common.Controls;

	/// <summary>
	/// Pop-up editor for a FloatRange property that shows a FloatRangeControl just below the
	/// property's cell.
	/// </summary>
	public class FloatRangeEditor : ITypeEditor {
		/// <summary>
		/// The control that performs the actual displaying
		/// and editing of data.
		/// </summary>
		private FloatRangeControl m_EditControl;
		/// <summary>
		/// The size/location in the parent were we will draw
		/// </summary>
		private Rectangle m_EditRect;
		/// <summary>
		/// The owning control
		/// </summary>
		private Control m_Parent;
		/// <summary>
		/// The property we are editing.
		/// </summary>
		private Property m_EditProperty;
		/// <summary>
		/// The amount of change applied with just a click step
		/// </summary>
		private float m_fControlStep;

		/// <summary>
		/// Default Ctor, Initilize members
		/// </summary>
		public FloatRangeEditor() {
			// Create the range control we will use for editing
			this.m_EditControl = new FloatRangeControl();
			// Deactivation of the pop-up is what ends an edit, so losing focus raises Completed.
			this.m_EditControl.Deactivate += new EventHandler(this.EditingDone);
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
				// Parent must be set before EditRect, because the rectangle is converted from the
				// parent's client coordinates to screen coordinates.
				Rectangle AbsoluteRect = this.m_Parent.RectangleToScreen(this.m_EditRect);

				this.m_EditControl.Left = AbsoluteRect.Left;
				// Uses Bottom rather than Top so the pop-up opens directly under the edited cell
				// instead of covering it.
				this.m_EditControl.Top = AbsoluteRect.Bottom;
			}
		}

		public Control Parent{
			get{return m_Parent;}
			set{m_Parent = value;}
		}	

		public void Edit() {
			// Show the edit control and send focus to it
			this.m_EditControl.Show();
			this.m_EditControl.Focus();
		}

		public Property EditProperty {
			get{return this.m_EditProperty;}
			// A null value leaves the control holding whatever range it had before.
			set { 
				// Remember the value we are editing
				this.m_EditProperty = value;
				
				// Load the current data into the FloatRangeControl
				if (this.m_EditProperty.Value != null)
					this.m_EditControl.Range = (FloatRange)this.m_EditProperty.Value;
			}
		}

		public float ControlStep {
			get { return this.m_fControlStep; }
			set { this.m_fControlStep = value; }
		}

		/// <summary>
		/// Object wants to notify its caller that editing of the property
		/// is done.
		/// </summary>
		public event CancelEventHandler Completed;

		/// <summary>
		/// The derived classes can override this to implement validation checking
		/// and control value extraction.
		/// </summary>
		protected virtual void ExtractControlValue() {
			// A null value leaves no FloatRange to copy onto, so nothing is extracted. Min and Max
			// are copied onto that held object rather than replacing the property's Value.
			if (EditProperty == null || EditProperty.Value == null)
				return;
			FloatRange Range = (FloatRange)EditProperty.Value;
			Range.Min = this.m_EditControl.Range.Min;
			Range.Max = this.m_EditControl.Range.Max;
		}		
		
		/// <summary>
		/// Called when the editing control deactivate event fires.
		/// Firirs our complete event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void EditingDone(object sender, EventArgs args) {
			// Someone might be listening so send them the event
			if (this.Completed != null)
				Completed(this, new CancelEventArgs());			
		}	
		
		/// <summary>
		/// Called when an editor is leaving
		/// </summary>
		public void Close(){
			// Values are read from the control, so they must be extracted before it is disposed.
			this.ExtractControlValue();
			m_EditControl.Dispose();
		}
	}
}
