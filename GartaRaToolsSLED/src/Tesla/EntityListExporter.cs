/*
 * Writes a document's objects and groups into an export XML node. Serialize stores the document
 * and ID table in fields, then writes the sections in a fixed order: the ID map, external objects,
 * the other objects, then ordinary, AI, priority and target groups. Most sections empty their
 * container with RemoveAll and rebuild it on every export; external objects are instead matched by
 * name and updated in place. IDs come from the shared IDTable, which returns 0 for any object it
 * has no entry for.
 */
using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla
{
	public class EntityListExporter
	{
		SLEDDoc m_Document;
		protected SLEDDoc Document { get { return m_Document; } }

		IDTable m_IDTable;
		protected IDTable IDTable { get { return m_IDTable; } }

		public EntityListExporter() {}

		/// <summary>
		/// This is the only entry point, and it must run first: the private helpers read Document
		/// and IDTable from these fields.
		/// </summary>
		public void Serialize(XmlNode kParent, SLEDDoc doc, IDTable idTable)
		{
			m_Document = doc;
			m_IDTable = idTable;

			SerializeEntities(kParent);
		}

		void SerializeEntities(XmlNode kParent)
		{
			SerializeIDMapping(kParent);
			SerializeEnvironmentObjects(kParent);
			SerializeObjects(kParent);
			SerializeGroups(kParent);
			SerializeAIGroups(kParent);
			SerializePriorityGroups(kParent);
			SerializeTargetGroups(kParent);
		}

		void SerializeIDMapping(XmlNode kParent)
		{
			XmlNode idMapNode = XmlHelper.SafeCreateElement(kParent, TeslaLabel.IDMap);
			// The map is emptied first so that pairs from an earlier export don't remain. Each key
			// must be an INameable and each value an int, or the casts below throw.
			idMapNode.RemoveAll();

			foreach(System.Collections.DictionaryEntry kEntry in IDTable)
			{
				XmlElement elem = XmlHelper.AppendElement(idMapNode, TeslaLabel.Entry);
				SerializeIDEntry(elem, (INameable)kEntry.Key, (int)kEntry.Value);
			}
		}

		void SerializeIDEntry(XmlNode kParent, INameable obj, int ID)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, obj.Name);
			XmlHelper.SafeReplaceValue(kParent, TeslaLabel.ID, ID.ToString());
		}

		/// <summary>
		/// The environment node is not cleared, so objects are found by name through an XPath
		/// predicate. XPathLiteral quotes the name so that quotes inside it don't break the
		/// expression.
		/// </summary>
		void SerializeEnvironmentObjects(XmlNode kParent)
		{
			// Creating:  EnvironmentObjects/Object[@name="name"]
			// This keeps us from dupes in the list
			XmlNode environmentNode = XmlHelper.SafeCreateElement(kParent, DataLabel.EnvironmentObjects);
			foreach(GameObject kObj in this.Document.World)
			{
				if(kObj.External)
				{
					// Looking up by name reuses an existing entry, so an object exported twice
					// updates one node instead of adding a duplicate.
					XmlElement objectNode = XmlHelper.SafeCreateElement(environmentNode, DataLabel.Object+"["+DataLabel.Name+"="+XmlHelper.XPathLiteral(kObj.Name)+"]");

					// The name of the object.
					XmlHelper.SafeReplaceValue(objectNode, DataLabel.Name, kObj.Name);

					// The parent object (if any).
					ITraitHolder kObjParent = kObj.Parent;
					if (kObjParent!=null)
					{
						XmlHelper.SafeReplaceValue(objectNode, DataLabel.ParentObject, kObjParent.Name);
					}
					else
					{
						// A missing parent is written as an empty string rather than left out, so
						// a stale parent name from an earlier export is overwritten.
						XmlHelper.SafeReplaceValue(objectNode, DataLabel.ParentObject, "");
					}

					// The team
					XmlHelper.SafeReplaceValue(objectNode, DataLabel.Team, kObj.Team);

					// Is it important?
					XmlHelper.SafeReplaceValue(objectNode, DataLabel.Important, kObj.Important);

					XmlNode propertiesNode = XmlHelper.SafeCreateElement(objectNode, DataLabel.CustomProperties);
					// Properties are rebuilt from scratch, so a property removed since the last
					// export disappears.
					propertiesNode.RemoveAll();

					// Custom properties!
					SerializeCustomProperties(propertiesNode, kObj.PropertySet, IDTable);
				}
			}
		}

		/// <summary>
		/// Unlike the environment objects, this list is rebuilt each time, with one freshly
		/// appended Object element per object that is not External.
		/// </summary>
		void SerializeObjects(XmlNode kParent)
		{
			XmlNode objectsNode = XmlHelper.SafeCreateElement(kParent, TeslaLabel.TeslaObjects);
			objectsNode.RemoveAll();
			foreach(GameObject kObj in this.Document.World)
			{
				if(!kObj.External)
				{
					XmlElement elem = XmlHelper.AppendElement(objectsNode, DataLabel.Object);
					SerializeObject(elem, kObj, IDTable);
				}
			}
		}

		void SerializeObject(XmlNode kParent, GameObject obj, IDTable idTable)
		{
			// An object with no entry in the table is written with ID 0.
			XmlHelper.SafeReplaceValue(kParent, TeslaLabel.ID, idTable[obj].ToString());
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, obj.Name);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Type, obj.Type.Name);

			if(obj.Parent == null)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.ParentObject, "");
			}
			else
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.ParentObject, obj.Parent.Name);
			}

			//serialize the transform
			obj.Transform.Serialize(XmlHelper.SafeCreateElement(kParent, DataLabel.Transform) as XmlNode);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team, obj.Team);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Important, obj.Important);
			// These are kind of a hack. Set to null by default, may be exported if set in inspector.
			XmlHelper.SafeReplaceValue(kParent, DataLabel.TextureSet, obj.TextureSet);

			// Only linkable objects get Next, Previous and Velocity elements.
			if(obj is LinkableGameObject)
			{
				SerializeLinkingProperties(kParent, (LinkableGameObject)obj, idTable);
			}

			// Custom properties!
			SerializeCustomProperties(XmlHelper.SafeCreateElement(kParent, DataLabel.CustomProperties), obj.PropertySet, idTable);
		}

		void SerializeGroups(XmlNode kParent)
		{
			// All four group sections are cleared before their exporter runs, so each export
			// replaces the whole list. The first three read the same Document.Groups collection,
			// and GroupListExporter skips AIGroup instances.
			XmlElement groupsNode = XmlHelper.SafeCreateElement(kParent, TeslaLabel.TeslaGroups);
			groupsNode.RemoveAll();

			GroupListExporter exporter = new GroupListExporter();
			exporter.Serialize(groupsNode, Document.Groups, IDTable);
		}

		void SerializeAIGroups(XmlNode kParent)
		{
			XmlElement groupsNode = XmlHelper.SafeCreateElement(kParent, TeslaLabel.TeslaAIGroups);
			groupsNode.RemoveAll();

			AIGroupExporter exporter = new AIGroupExporter();
			exporter.Serialize(groupsNode, Document.Groups, IDTable);
		}

		void SerializePriorityGroups(XmlNode kParent)
		{
			XmlElement groupsNode = XmlHelper.SafeCreateElement(kParent, TeslaLabel.TeslaPriorityGroups);
			groupsNode.RemoveAll();

			PriorityGroupExporter exporter = new PriorityGroupExporter();
			exporter.Serialize(groupsNode, Document.Groups, IDTable);
		}

		void SerializeTargetGroups(XmlNode kParent)
		{
			XmlElement groupsNode = XmlHelper.SafeCreateElement(kParent, TeslaLabel.TeslaTargetGroups);
			groupsNode.RemoveAll();

			TargetGroupListExporter exporter = new TargetGroupListExporter();
			exporter.Serialize(groupsNode, Document.TargetGroups, IDTable);
		}

		void SerializeLinkingProperties(XmlNode kParent, LinkableGameObject obj, IDTable idTable)
		{
			// Next and Previous are written as table IDs, and only when they are set. The element
			// was just appended, so an unset link leaves no element at all.
			if(obj.Next != null)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.NextObject, idTable[obj.Next]);
			}
			if(obj.Previous != null)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.PreviousObject, idTable[obj.Previous]);
			}
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Velocity, obj.Velocity);
		}

		/// <summary>
		/// Only AddedProperty entries with a non-null Value are written. For properties shown with
		/// the enum editor, CustomPropertyExporter stores a 1-based option index: the third option
		/// is written as 3, and a value not among the options becomes 0.
		/// </summary>
		void SerializeCustomProperties(XmlNode kParent, PropertySet propertySet, IDTable idTable)
		{
			foreach( Property p in propertySet )
			{
				AddedProperty ap = p as AddedProperty;

				// Only added properties are listed.
				if( ap != null && p.Value != null )
				{
					XmlElement elem = XmlHelper.AppendElement(kParent, DataLabel.Property);
					CustomPropertyExporter.SerializeCustomProperty(elem, p, idTable);
				}
			}
		}
	}
}
