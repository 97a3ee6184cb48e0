/*
 * Writes each group that is not an AIGroup as a Group element with its name, its priority and a
 * Members list of object IDs. Nested groups are flattened recursively, so a member that is itself
 * a group adds its own members' IDs instead of an entry of its own.
 */
using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla
{
	public class GroupListExporter
	{
		public GroupListExporter() {}

		public void Serialize(XmlNode kParent, GroupManager groups, IDTable idTable)
		{
			foreach(ITraitHolderGroup kGroup in groups)
			{
				// Ignore AIGroups... that are exported elsewhere in the file
				if( !(kGroup is AIGroup) )
				{
					XmlElement elem = XmlHelper.AppendElement(kParent, DataLabel.Group);
					SerializeGroup(elem, kGroup, idTable);
				}
			}
		}

		void SerializeGroup(XmlNode kParent, ITraitHolderGroup group, IDTable idTable)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, group.Name);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Priority, group.Priority);
			XmlNode memberContainer = XmlHelper.SafeCreateElement(kParent, DataLabel.Members);

			foreach(ITraitHolder holder in group)
			{
				SerializeGroupMember(memberContainer, holder, idTable);
			}
		}

		/// <summary>
		/// For example, if group A holds object X (ID 4) and group B, which holds Y (ID 5), then
		/// A's Members gets Entry 4 and then Entry 5. An object missing from the table is written
		/// as 0.
		/// </summary>
		void SerializeGroupMember(XmlNode kParent, ITraitHolder th, IDTable idTable)
		{
			if(th is ITraitHolderGroup)
			{		
				ITraitHolderGroup group = (ITraitHolderGroup)th;
				foreach(ITraitHolder subth in group)
				{
					SerializeGroupMember(kParent, subth, idTable);
				}		
			}
			else
			{
				XmlHelper.AppendElementWithText(kParent, TeslaLabel.Entry, idTable[th].ToString());
			}
		}
	}
}
