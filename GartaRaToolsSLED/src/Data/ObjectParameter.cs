/*
 * Refers to any trait holder in the document and saves it by name, while XmlSerializer sees only
 * the Traits list of strings, written as Trait elements. The reference is loaded in two steps:
 * Unserialize puts the name into the depot, and FixupRefs resolves it with
 * doc.GetTraitHolderByName.
 */
using System;
using System.Windows.Forms;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data {
	public class ObjectParameter : Parameter {
		public ObjectParameter() {
		}

		ITraitHolder m_Item;
		[System.Xml.Serialization.XmlIgnore]
		public ITraitHolder Item {
			get {
				return m_Item;
			}

			set {
				m_Item = value;
			}
		}

		[System.Xml.Serialization.XmlArrayItem(Type = typeof( string ), ElementName = "Trait")]
		public System.Collections.ArrayList Traits = new System.Collections.ArrayList();

		public override Parameter Clone() {
			ObjectParameter newparam = new ObjectParameter();
			newparam.Traits = Traits;
			return newparam;
		}

		public override Form GetDialog() {
			ObjectParamDlg dlg = new ObjectParamDlg();
			dlg.EditObject = this;
			return dlg;
		}

		public override string ToString() {
			if( m_Item != null ) {
				return m_Item.Name;
			}
			return "undefined";
		}

		public override void RemoveReferencesTo( ITraitHolder th ) {
			// Matches by reference; if the removed holder is the one held, the parameter becomes
			// unset and then displays undefined.
			if( Item == th ) {
				Item = null;
			}
		}

		public override void ReplaceReferencesTo( ITraitHolder primary, ITraitHolder newcomer ) {
			// Only a parameter pointing at primary is redirected; all others stay as they are.
			if( Item == primary ) {
				Item = newcomer;
			}
		}

		#region Serialization Methods
		public override void Serialize( System.Xml.XmlNode kParent ) {
			if( Item != null ) {
				XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, Item.Name );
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
			Item = doc.GetTraitHolderByName( ( string )tempDepot[ DataLabel.Value ] );
		}
		#endregion
	}
}
