/*
 * A trait holder group that carries an extra IsPriorityGroup trait and an Active on/off flag
 * editable as a property.
 */
using System.Xml;
using GartaRa.Common.Controls;


namespace GartaRa.Tools.SLED.Data {
	public class PriorityGroup : TraitHolderGroup {
		bool m_bActive = true;
		[EditProperty, System.ComponentModel.DefaultValue( false ) ]
		public bool Active {
			get {
				return m_bActive;
			}
			set {
				m_bActive = value;
			}
		}

		public PriorityGroup() {
			// Every instance gets this trait at construction, so priority groups can be told apart
			// by their traits.
			AddCustomTrait("IsPriorityGroup");
		}


		#region Serialization Methods
		public override void Serialize( XmlNode kParent ) {
			base.Serialize( kParent );
			// The flag is written after the base group data, and Unserialize reads it back in the
			// same order.
			GartaRa.Common.Utils.XmlHelper.SafeReplaceValue( kParent, DataLabel.IsPriorityGroupActive, Active );
		}

		public override void Unserialize( XmlNode kParent, GartaRa.Common.Collections.ObjectDepot depot ) {
			base.Unserialize( kParent, depot );
			Active = GartaRa.Common.Utils.XmlHelper.GetBoolValue( kParent, DataLabel.IsPriorityGroupActive, false );
		}
			
		#endregion
		
	}
}
