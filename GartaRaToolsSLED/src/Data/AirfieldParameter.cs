/*
 * Holds an Airfield reference as a parameter value and saves it in XML by the airfield's name.
 * Loading takes two steps: Unserialize puts the name text into the object depot, and FixupRefs
 * later looks that name up in the document's Airfields, so FixupRefs must run after Unserialize.
 */
using System.Windows.Forms;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data {
	public class AirfieldParameter : Parameter {
		public AirfieldParameter() {
		}

		Airfield m_Value;
		[System.Xml.Serialization.XmlIgnore]
		public Airfield Value {
			get {
				return m_Value;
			}

			set {
				m_Value = value;
			}
		}

		public override Parameter Clone() {
			AirfieldParameter newparam = new AirfieldParameter();
			return newparam;
		}

		public override Form GetDialog() {
			AirfieldParamDlg dlg = new AirfieldParamDlg();
			dlg.EditObject = this;
			return dlg;
		}

		public override string ToString() {
			if( m_Value != null ) {
				return m_Value.Name;
			}
			return "undefined";
		}

		#region Serialization Methods
		public override void Serialize(System.Xml.XmlNode kParent)
		{
			// With no airfield set, nothing is written by this call.
			if( Value != null ) {
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, Value.Name);
			}
		}

		public override void Unserialize(System.Xml.XmlNode kParent, ObjectDepot depot)
		{
			ObjectDepot tempDepot = depot.PushWrite();
			if( kParent != null ) {
				tempDepot[DataLabel.Value] = XmlHelper.GetTextValue(kParent, DataLabel.Value, null);
			}
		}

		public override void FixupRefs( SLEDDoc doc, ObjectDepot depot ) {
			ObjectDepot tempDepot = depot.PushRead();
			Value = doc.Airfields[ (string)tempDepot[ DataLabel.Value ] ];
		}
		#endregion

	}
}
