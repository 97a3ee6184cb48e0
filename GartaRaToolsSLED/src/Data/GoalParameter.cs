/*
 * Wraps a reference to a Goal as a parameter and saves it as the goal's name. Unserialize stores
 * that name in the object depot, and FixupRefs later resolves it through doc.Goals, so the
 * reference is set only once both have run in that order.
 */
using System.Windows.Forms;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data {
	public class GoalParameter : Parameter {
		public GoalParameter() {
		}

		public GoalParameter( Goal value ) {
			m_Value = value;
		}

		Goal m_Value;
		[System.Xml.Serialization.XmlIgnore]
		public Goal Value {
			get {
				return m_Value;
			}

			set {
				m_Value = value;
			}
		}

		public override Parameter Clone() {
			// The copy refers to the same Goal object as this one.
			GoalParameter newparam = new GoalParameter( Value );
			return newparam;
		}

		public override Form GetDialog() {
			GoalParamDlg dlg = new GoalParamDlg();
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
		public override void Serialize( System.Xml.XmlNode kParent ) {
			// An unset goal writes nothing.
			if( Value != null ) {
				XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, Value.Name );
			}
		}

		public override void Unserialize( System.Xml.XmlNode kParent, ObjectDepot depot ) {
			ObjectDepot tempDepot = depot.PushWrite();
			if( kParent != null ) {
				tempDepot[ DataLabel.Value ] = XmlHelper.GetTextValue( kParent, DataLabel.Value, null );
			}
		}

		public override void FixupRefs( SLEDDoc doc, ObjectDepot depot ) {
			ObjectDepot tempDepot = depot.PushRead();
			Value = doc.Goals[ ( string )tempDepot[ DataLabel.Value ] ];
		}
		#endregion
	}
}
