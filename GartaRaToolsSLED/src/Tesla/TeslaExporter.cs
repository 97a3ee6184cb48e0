using System;
using System.Xml;

using GartaRa.Common;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Writes the slim and trim version of the mission file to xml.
	/// </summary>
	public class TeslaExporter
	{		
		/// <summary>
		/// The Current Version #
		/// </summary>
		public const int VERSION = 1;
		

		/// <summary>
		/// The document is set on each Export call and read by the ID assignment steps.
		/// </summary>
		private SLEDDoc m_Document;
		/// <summary>
		/// Numbering starts at 1 and keeps rising across Export calls on the same exporter.
		/// </summary>
		private int			m_iNextID = 1;
		
		private IDTable		m_IDTable = new IDTable();

		
		/// <summary>
		/// Constructor
		/// </summary>
		public TeslaExporter()
		{}

		/// <summary>
		/// Reference to the document that is being exported.
		/// </summary>
		public SLEDDoc Document
		{
			get { return m_Document;}
		}


		/// <summary>
		/// Exports the mission file to the given xml node.
		/// </summary>
		/// <param name="doc">the mission file to write out</param>
		/// <param name="kNode">the output xml node</param>
		public void Export(SLEDDoc doc, XmlNode kNode)
		{		
			m_Document = doc;
			// IDs must exist before any writer runs, because the writers look up references
			// through the table.
			PopulateIDTable();
			
			AddVersionNumber(kNode);

			EntityListExporter entityWriter = new EntityListExporter();
			entityWriter.Serialize(kNode, doc, IDTable);

			AirfieldExporter airfieldWriter = new AirfieldExporter();
			airfieldWriter.Serialize(kNode, doc, IDTable);

			LogicExporter logicWriter = new LogicExporter();
			logicWriter.Serialize(kNode, doc, IDTable);

			// The writers append sections in their own order; this puts the top-level children
			// into the fixed order below.
			ReorderXmlNodes(kNode);
		}

		private void AddVersionNumber(XmlNode kNode)
		{
			XmlHelper.SafeReplaceValue(kNode, DataLabel.Version, VERSION);
		}

		private void ReorderXmlNodes(XmlNode kNode)
		{
			StringCollection kOrder = GetNodeOrder();
			XmlHelper.RearrangeChildren(kNode, kOrder);
		}

		/// <summary>
		/// Sets the order of the top-level sections in the exported file.
		/// </summary>
		private StringCollection GetNodeOrder()
		{
			StringCollection kOrder = new StringCollection();
			kOrder.Add(DataLabel.Version);
			kOrder.Add(DataLabel.MissionProperties);
			kOrder.Add(DataLabel.Goals);
			kOrder.Add(DataLabel.EnvironmentFilename);
			kOrder.Add(DataLabel.EnvironmentObjects);
			kOrder.Add(TeslaLabel.TeslaObjects);
			kOrder.Add(DataLabel.Variables);
			kOrder.Add(TeslaLabel.IDMap);
			kOrder.Add(TeslaLabel.TeslaGroups);
			kOrder.Add(TeslaLabel.TeslaAIGroups);
			kOrder.Add(TeslaLabel.TeslaTargetGroups);
			kOrder.Add(TeslaLabel.TeslaAirfields);
			kOrder.Add(TeslaLabel.TeslaLogic);
			return kOrder;
		}


		/// <summary>
		/// Table of numbers to be assigned to each stateful object for referencing
		/// from Tesla.
		/// </summary>
		public IDTable IDTable
		{
			get { return m_IDTable;}
			set { m_IDTable = value;}
		}

		private void PopulateIDTable()
		{
			AssignIDsToObjects();
			AssignIDsToGroups();
			// Target groups are numbered once in AssignIDsToGroups and again here; the later
			// assignment replaces the earlier number in the table.
			AssignIDsToTargetGroups();
			AssignIDsToAirfields();
		}

		private void AssignIDsToObjects()
		{
			foreach(GameObject obj in Document.World)
			{
				AssignID(obj);
			}
		}

		private void AssignIDsToGroups()
		{
			foreach(ITraitHolderGroup tg in Document.Groups)
			{
				AssignID(tg);
			}

			// target groups are heritable from trait holder groups so
			// we have to give those their due
			foreach(ITraitHolderGroup tg in Document.TargetGroups)
			{
				AssignID(tg);
			}
		}

		private void AssignIDsToTargetGroups()
		{
			foreach(TargetGroup tg in Document.TargetGroups)
			{
				AssignID(tg);
			}
		}

		private void AssignIDsToAirfields()
		{
			foreach(Airfield af in Document.Airfields)
			{
				AssignID(af);
			}
		}

		/// <summary>
		/// Returns the unique id of the given object in this exporter.
		/// </summary>
		/// <param name="obj">An object in this exporter NOT the Document associated with this
		/// Exporter. This means an object you read into memory by a different method should NOT
		/// be used.</param>
		public int GetID(INameable obj)
		{
			return IDTable[obj];
		}

		/// <summary>
		/// Writing an object twice replaces its earlier number but still uses up a number, so the
		/// numbering can have gaps.
		/// </summary>
		private void AssignID(INameable obj)
		{
			IDTable[obj] = m_iNextID;
			++m_iNextID;
		}
	}
}
