using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the number of a numeric parameter. The text is read with the current culture, as the
	/// mission file writes it.
	/// </summary>
	public class NumericParamDlg : TextParamDlgBase
	{
		private NumericParameter m_Parameter;

		public NumericParamDlg()
		{
			Name = "NumericParamDlg";
		}

		public NumericParameter EditObject
		{
			set
			{
				m_Parameter = value;
				ShowTemplate(m_Parameter.Template);
				ValueText = m_Parameter.Value.ToString();
			}
		}

		protected override DialogResult StoreValue()
		{
			float fValue;
			try
			{
				fValue = float.Parse(ValueText);
			}
			catch (FormatException) { MessageBox.Show(this, "Please provide a valid number.", "Error"); return DialogResult.None; }

			m_Parameter.Value = fValue;
			return DialogResult.OK;
		}
	}
}
