using System.Xml;

using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Serializes target group objects for the Habitat environment file.
	/// <seealso cref="TargetGroupCollection"/>
	/// </summary>
	public class TargetGroupListExporter
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TargetGroupListExporter()
		{}

		/// <summary>
		/// Serialize the given target groups into the given parent xml node.
		/// </summary>
		/// <param name="kParent">parent for this serialized info</param>
		/// <param name="targetgroups">target groups to be written</param>
		/// <param name="idTable">table for getting the object id from the object pointer, should
		/// be based on the same document as targetgroups</param>
		public void Serialize(XmlNode kParent, TargetGroupCollection targetgroups, IDTable idTable)
		{
			// Writes one group element per target group in collection order; an empty collection
			// adds nothing to the parent.
			foreach(TargetGroup group in targetgroups)
			{
				XmlElement kGroup = XmlHelper.AppendElement(kParent, DataLabel.Group);
				
				SerializeTargetGroup(kGroup, group, idTable);
			}
		}

		/// <summary>
		/// Name and priority are set on the group element before the member list, so each group
		/// carries them ahead of its members.
		/// </summary>
		private void SerializeTargetGroup(XmlNode kParent, TargetGroup tg, IDTable idTable)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, tg.Name);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Priority, tg.Priority);

			XmlElement kMemberList = XmlHelper.SafeCreateElement(kParent, DataLabel.Members);
			foreach(TargetGroupEntry tge in tg)
			{
				SerializeGroupMember(kMemberList, tge, idTable);
			}
		}

		/// <summary>
		/// The member is written by its number from the ID table rather than by name, so the table
		/// must already hold an entry for every trait holder referenced by a group.
		/// </summary>
		private void SerializeGroupMember(XmlNode kParent, TargetGroupEntry tge, IDTable idTable)
		{
			XmlElement kMember = XmlHelper.AppendElement(kParent, TeslaLabel.Entry);
			// The lookup uses the entry's trait holder as the key into the same table built for
			// the document being exported.
			XmlHelper.SafeReplaceValue(kMember, TeslaLabel.ID, 
				idTable[tge.TraitHolder]);

			XmlHelper.SafeReplaceValue(kMember, DataLabel.Priority, tge.Priority);
		}
	}
}
