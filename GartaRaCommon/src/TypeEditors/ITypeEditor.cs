using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
    /// <summary>
    /// Base type editor.
    /// </summary>
    public interface ITypeEditor
	{
		/// <summary>
		/// The monitored GadgetProperty.
		/// </summary>
		Property EditProperty
		{
			get;
			set;
		}
		
		/// <summary>
		/// Rectangle in Parent's client coordinates of the cell being edited; the editors below
		/// place their pop-up just under it.
		/// </summary>
		System.Drawing.Rectangle EditRect
		{
			get;
			set;
		}
		
		/// <summary>
		/// The control into which we put our controls.
		/// </summary>
		Control Parent
		{
			get;
			set;
		}

		/// <summary>
		/// The pop-up control shown by Edit, or null for editors that show nothing.
		/// </summary>
		Control Control
		{
			get;
		}

		/// <summary>
		/// Fires when the user is finished with the edit.
		/// It can then use the EditProperty.Value and
		/// EditProperty.Objects to update each object.
		/// If the event arguments are marked as cancelled,
		/// then the item is not updated.
		/// </summary>
		event CancelEventHandler Completed;


		/// <summary>
		/// Begin editing.  This causes the controls to
		/// pop up, and the events to fire.
		/// </summary>
		void Edit();
		/// <summary>
		/// Close the edit.  This happens when the user
		/// is done and the parent panel is posting
		/// the completed event.
		/// </summary>
		void Close();
  
	} //  interface ITypeEditor
} // namespace
