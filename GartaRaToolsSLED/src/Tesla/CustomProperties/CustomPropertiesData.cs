/*
 * Records a list of custom property changes for one game object and keeps them in the document.
 * Serialize writes the object's name and a CustomProperties element holding one Property per
 * change. Unserialize stores that name in the depot frame returned by PushWrite, and FixupRefs
 * reads it back from the frame returned by PushRead before resolving it to a GameObject in the
 * world. Because of this, the two calls must pair up in the same order across all depot users.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.CustomProperties
{
	/// <summary>
	/// Summary description for CustomPropertiesData.
	/// </summary>
	public class CustomPropertiesData : IGameSpecificParamData, ISLEDSerializable, ICloneable
	{


		private GameObject	m_EditObject;
		public GameObject EditObject
		{
			get{return m_EditObject;}
			set{m_EditObject = value;}
		}

		public PropertyChangeCollection Changes 
		{
			get{return m_Changes;}
		}
		private PropertyChangeCollection m_Changes = new PropertyChangeCollection();

		#region ICloneable implementation
		public object Clone() 
		{
			CustomPropertiesData copy = new CustomPropertiesData();
		
			// The clone shares the same GameObject but gets its own cloned PropertyChange entries.
			copy.EditObject = this.EditObject;

			foreach (PropertyChange change in this.Changes)
			{
				copy.Changes.Add( (PropertyChange)change.Clone() );
			}

			return copy;
		}
		#endregion


		#region ISLEDSerializable implementation
		public void Serialize(XmlNode kParent)
		{
			if (m_EditObject != null)
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Object, m_EditObject.Name);
			else
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Object, "");

			
			XmlElement XMLChanges = XmlHelper.SafeCreateElement(kParent, DataLabel.CustomProperties);
			SerializeCustomProperties(XMLChanges);
		}

		public void SerializeCustomProperties(XmlNode kParent)
		{
  			// Removes the existing children first so that saving twice does not duplicate Property
  			// entries.
  			kParent.RemoveAll();
			
			foreach (PropertyChange item in this.Changes)
			{
				XmlElement XMLChange = XmlHelper.AppendElement(kParent, DataLabel.Property);
				XmlHelper.SafeReplaceValue(XMLChange, DataLabel.Name, item.PropertyName);
				// The property number is looked up from the game schema at save time and is not
				// read back by UnserializeCustomProperties.
				XmlHelper.SafeReplaceValue(XMLChange, TeslaLabel.PropertyNumber, App.GameSchema.GetCustomPropertyTemplateIndexByName(item.PropertyName));
				XmlHelper.SafeReplaceValue(XMLChange, DataLabel.Value, item.PropertyValue);
			}			
		}
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			ObjectDepot subdepot = depot.PushWrite();
			subdepot[DataLabel.Object] = XmlHelper.GetTextValue(kParent, DataLabel.Object);

			XmlElement XMLChanges = XmlHelper.SafeSelectElement(kParent, DataLabel.CustomProperties);
			UnserializeCustomProperties(XMLChanges);
		}
		public void UnserializeCustomProperties(XmlNode kParent)
		{
			XmlNodeList XMLChanges = kParent.SelectNodes(DataLabel.Property);
			foreach (XmlElement node in XMLChanges)
			{
				string propname = XmlHelper.GetTextValue(node, DataLabel.Name);
				string propval = XmlHelper.GetTextValue(node, DataLabel.Value);
				Changes.Add(new PropertyChange(propname, propval ));
			}
		}
		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			ObjectDepot subdepot = depot.PushRead();
			// If the name does not resolve to a GameObject, EditObject keeps its current value.
			if (doc.World.GetTraitHolderByName((string)subdepot[DataLabel.Object]) is GameObject)
				this.EditObject = (GameObject)doc.World.GetTraitHolderByName((string)subdepot[DataLabel.Object]);
		}

		#region IGameSpecificParamData Members


		public string SuggestedName
		{
			get { return "CustomChangeList"; }
		}
		#endregion
		#endregion

		public override string ToString()
		{
			string text = "(edit)";

			if (this.EditObject != null)
			{
				text = this.EditObject.Name + "(";
				
				// Two or more changes show as a count, such as "Crate(3 changes)". One change
				// shows as "Crate(Health=5)", and none gives "Crate()".
				if (this.Changes.Count > 1)
					text = text + (this.Changes.Count) + " changes";
				else if (this.Changes.Count == 1)
					text = text + this.Changes[0].PropertyName + "=" + this.Changes[0].PropertyValue;
				
				text += ")";

			}
			return text;
		}




	}
}
