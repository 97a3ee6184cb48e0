using System;
using System.Collections;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Picks one option of the schema enumeration named by the parameter. The value must be one
	/// of the options exactly, as the exporter writes its position among them.
	/// </summary>
	public class EnumerationParamDlg : DropDownParamDlgBase
	{
		protected override object GetDefaultValue()
		{
			return ((EnumerationParameter)EditObject).Value;
		}

		protected override void PersistDataValue(object value)
		{
			((EnumerationParameter)EditObject).Value = (string)value;
		}

		protected override IEnumerable GetDataValues()
		{
			string sEnumName = ((EnumerationParameter)EditObject).EnumName;
			EnumerationTemplate kTemplate = App.GameSchema.GetEnumerationTemplateByName(sEnumName);
			if (kTemplate == null)
			{
				MessageBox.Show(this, "The game schema has no enumeration named '" + sEnumName + "'.", "Error");
				return new object[0];
			}
			return kTemplate.Options;
		}
	}
}
