using System;
using System.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Picks one of the active document's local variables. The parameter keeps the variable's
	/// name, which the exporter turns back into its position.
	/// </summary>
	public class VariableParamDlg : DropDownParamDlgBase
	{
		protected override object GetDefaultValue()
		{
			return MainForm.ActiveSLEDDoc.Variables[((VariableParameter)EditObject).Value];
		}

		protected override void PersistDataValue(object value)
		{
			((VariableParameter)EditObject).Value = ((Variable)value).Name;
		}

		protected override IEnumerable GetDataValues()
		{
			return MainForm.ActiveSLEDDoc.Variables;
		}
	}
}
