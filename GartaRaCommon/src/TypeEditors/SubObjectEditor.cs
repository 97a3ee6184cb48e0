/*
 * Implements ITypeEditor with no behaviour: the properties return null or an empty rectangle,
 * setters discard their input, Edit and Close do nothing, and this class never raises Completed,
 * so callers get no control to show.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Common;
using GartaRa.Common.Controls;

namespace GartaRa.Common.TypeEditors
{
	/// <summary>
	/// Class to load up a sub-object editing process.
	/// </summary>
	public class SubObjectEditor : ITypeEditor
	{
		public SubObjectEditor()
		{
		}

		#region EditProperty

		public Property EditProperty
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		#endregion

		#region EditRect

		/// <summary>
		/// Always reports a zero-size rectangle at the origin, whatever was assigned.
		/// </summary>
		public Rectangle EditRect
		{
			get { return new Rectangle(0,0,0,0); }
			set {}
		}

		#endregion

		#region Parent

		public Control Parent
		{
			get{ return null; }
			set {}
		}

		#endregion

		#region Control

		public Control Control
		{
			get
			{
				return null;
			}
		}

		public void Edit()
		{
		}

		#endregion

		#region PropertyEditor Events

		public event System.ComponentModel.CancelEventHandler Completed;

		#endregion

		#region Update

		public void Close()
		{
		}

		#endregion
	
	} // class

} // namespace
