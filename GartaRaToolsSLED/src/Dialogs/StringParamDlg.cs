using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the text of a string parameter; an empty text shows as "undefined".
	/// </summary>
	public class StringParamDlg : TextParamDlgBase
	{
		private StringParameter m_Parameter;

		public StringParamDlg()
		{
			Name = "StringParamDlg";
		}

		public StringParameter EditObject
		{
			set
			{
				m_Parameter = value;
				ShowTemplate(m_Parameter.Template);
				ValueText = m_Parameter.Value;
			}
		}

		protected override DialogResult StoreValue()
		{
			m_Parameter.Value = ValueText;
			return DialogResult.OK;
		}
	}
}
