using System;
using System.Collections;
using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for AirfieldCollection.
	/// </summary>
	public class AirfieldCollection : System.Collections.CollectionBase, ISLEDSerializable
	{
		public void Add(Airfield item)
		{	
			List.Add(item);
		}
	
		public Airfield this[int index]
		{
			get { return (Airfield) List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Returns the first airfield with an exact, case-sensitive name match, or null. Duplicate
		/// names hide the later airfields.
		/// </summary>
		public Airfield this[string sName]
		{
			get
			{
				foreach (Airfield airfield in List)
				{
					if (airfield.Name.Equals(sName))
					{
						return airfield;
					}
				}
				return null;
			}
		}

	
		public void Remove(Airfield item)
		{	
			List.Remove(item);
		}

		#region ISLEDSerializable Members

		/// <summary>
		/// Serialize all elements in the collection
		/// </summary>
		/// <param name="kParent"></param>
		public void Serialize(XmlNode kParent)
		{
			foreach (Airfield airfield in List)
			{
				// Finds or creates the element by name, so existing nodes are updated in place. A
				// quote character in a name breaks this XPath.
				airfield.Serialize(XmlHelper.SafeCreateElement(kParent, DataLabel.Airfield + "[" + DataLabel.Name + "='" + airfield.Name + "']"));

			}
			// Remove any nodes that aren't needed anymore
			TrimExtraneousNodes(kParent);
		}

		/// <summary>
		/// Removes nodes that are no longer in use in the dictionary.
		/// </summary>
		/// <param name="kParent"></param>
		private void TrimExtraneousNodes(XmlNode kParent)
		{
			// SelectNodes returns a snapshot, so removing children during the loop is allowed.
			XmlNodeList nodesList = kParent.SelectNodes(DataLabel.Airfield);
			foreach (XmlNode objectNode in nodesList)
			{
				string sName = XmlHelper.GetTextValue(objectNode, DataLabel.Name);

				// Nodes without a name, or named after an airfield that is gone, are removed.
				if (sName != null)
				{
					if (this[sName] == null)
					{
						kParent.RemoveChild(objectNode);
					}
				}
				else
				{
					kParent.RemoveChild(objectNode);
				}
			}
		}

		/// <summary>
		/// Unserializes all elements in the collection
		/// </summary>
		/// <param name="kParent"></param>
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			XmlNodeList nodesList = kParent.SelectNodes(DataLabel.Airfield);
			foreach (XmlNode airfieldNode in nodesList)
			{
				// Airfields are appended, so loading into a collection that is not empty keeps the
				// old entries.
				Airfield newAirfield = new Airfield();
				newAirfield.Unserialize(airfieldNode, depot);
				this.Add(newAirfield);
			}
		}

		/// <summary>
		/// Fixup all the references in all the objects
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="depot"></param>
		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			foreach (Airfield airfield in List)
			{
				airfield.FixupRefs(doc, depot);
			}
		}

		public string SuggestedName
		{
			get
			{
				return DataLabel.Airfields;
			}
		}

		#endregion
	}
}
