using System;
using System.Windows.Forms;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Base of the editors of game specific parameters, which the schema names by type and which
	/// are built through their parameterless constructor. Subclasses bring their own controls and
	/// set DialogResult.OK once they have saved into EditObject.
	/// </summary>
	public class GameSpecificEditor : System.Windows.Forms.Form
	{
		private object m_EditObject;
		private StringTable m_DataArgs;

		/// <summary>
		/// The parameter's data object; setting it lets the subclass reload its controls.
		/// </summary>
		public object EditObject
		{
			get { return m_EditObject; }
			set
			{
				m_EditObject = value;
				OnEditObjectChanged();
			}
		}

		/// <summary>
		/// The name/value pairs that the schema gives the parameter.
		/// </summary>
		public StringTable DataArgs
		{
			get { return m_DataArgs; }
			set { m_DataArgs = value; }
		}

		protected virtual void OnEditObjectChanged()
		{
		}
	}
}
