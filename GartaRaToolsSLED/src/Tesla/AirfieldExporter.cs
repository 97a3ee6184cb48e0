using System.Xml;
using GartaRa.Tools.SLED.Data;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Handles the actual export of airfield data. 
	/// 
	/// </summary>
	public class AirfieldExporter
	{
		public AirfieldExporter()
		{}

		/// <summary>
		/// Quick-access to the IDTable
		/// 
		/// The IDTable is used to translate links during serialization. The SLED data model heavily relies upon traitholder links, and often NG applications refer to nodes
		/// with numbers instead.
		/// </summary>
		protected IDTable IDTable
		{
			get {return m_IDTable;}
		}
		private IDTable m_IDTable;



		/// <summary>
		/// Serializes airfields
		/// </summary>
		/// <param name="kParent">The parent XML node</param>
		/// <param name="idTable">The ID Table to use during link translation</param>
		public void Serialize(XmlNode kParent, SLEDDoc doc, IDTable idTable)
		{
			// Stored so the per-airfield helpers can translate links without passing the table
			// along.
			m_IDTable = idTable;

			XmlNode airfieldsNode = XmlHelper.SafeCreateElement(kParent, TeslaLabel.TeslaAirfields);
			// Cleared so a re-export replaces the previous airfields instead of adding to them.
			airfieldsNode.RemoveAll();

			ExportAirfields(doc.Airfields, airfieldsNode);
		}

		private void ExportAirfields(AirfieldCollection airfields, XmlNode kParent)
		{
			foreach (Airfield airfield in airfields)
			{
				XmlElement airfieldNode = XmlHelper.AppendElement(kParent, DataLabel.Airfield);
				ExportAirfield(airfield, airfieldNode);
			}
		}

		private void ExportAirfield(Airfield airfield, XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, airfield.Name);
			// Links are written as idTable numbers, since the game refers to nodes by number, not
			// by link.
			XmlHelper.SafeReplaceValue(kParent, DataLabel.BoundObject, IDTable[airfield.BoundObject]);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team1, airfield.Team1);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team2, airfield.Team2);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team3, airfield.Team3);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Team4, airfield.Team4);

			XmlElement pWaypointNode = XmlHelper.SafeCreateElement(kParent, DataLabel.Waypoints);
			// Waypoints are written in collection order, one ID for each.
			pWaypointNode.RemoveAll();
			foreach (LinkableGameObject gameObj in airfield.Waypoints)
				XmlHelper.AppendElementWithText(pWaypointNode, DataLabel.Waypoint, IDTable[gameObj].ToString());
		}


	}
}
