/*
 * Gives the drop-down base the active document's airfields as choices and the parameter's airfield
 * as the start value, and stores the chosen one back into the parameter.
 */
using System;
using System.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Picks one of the active document's airfields.
	/// </summary>
	public class AirfieldParamDlg : DropDownParamDlgBase
	{
		protected override object GetDefaultValue()
		{
			return ((AirfieldParameter)EditObject).Value;
		}

		protected override void PersistDataValue(object value)
		{
			((AirfieldParameter)EditObject).Value = (Airfield)value;
		}

		protected override IEnumerable GetDataValues()
		{
			return MainForm.ActiveSLEDDoc.Airfields;
		}
	}
}
