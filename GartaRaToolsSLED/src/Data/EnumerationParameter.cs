/*
 * Holds one enumeration choice as plain text and edits it through EnumerationParamDlg. The value
 * is a string rather than a reference, so loading finishes in Unserialize and needs no FixupRefs
 * step.
 */
using System.Windows.Forms;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data {
	public class EnumerationParameter : Parameter {
		private string m_sValue;
		public string Value {
			get {
				return m_sValue;
			}
			set {
				m_sValue = value;
			}
		}
		private string m_sEnumName;
		public string EnumName {
			get {
				return m_sEnumName;
			}
			set {
				m_sEnumName = value;
			}
		}

		public EnumerationParameter() {
			m_sValue = string.Empty;
			m_sEnumName = string.Empty;
		}

		public override Parameter Clone() {
			EnumerationParameter newparam = new EnumerationParameter();
			newparam.Value = m_sValue;
			newparam.EnumName = m_sEnumName;
			return newparam;
		}

		public override Form GetDialog() {
			EnumerationParamDlg dlg = new EnumerationParamDlg();
			dlg.EditObject = this;
			return dlg;
		}

		/// <summary>
		/// Null and empty values both display as undefined.
		/// </summary>
		public override string ToString() {
			if( m_sValue != null && m_sValue.Length > 0 ) {
				return m_sValue;
			}
			return "undefined";
		}

		#region Serialization Methods
		/// <summary>
		/// Only Value goes to XML; EnumName is neither written here nor read back in Unserialize.
		/// </summary>
		public override void Serialize( System.Xml.XmlNode kParent ) {
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, Value );
		}

		public override void Unserialize( System.Xml.XmlNode kParent, ObjectDepot depot ) {
			// A null node leaves the current Value as it is.
			if( kParent != null ) {
				Value = XmlHelper.GetTextValue( kParent, DataLabel.Value, "" );
			}
		}
		#endregion
	}
}
