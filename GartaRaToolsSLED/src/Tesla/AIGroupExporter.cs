/*
 * Writes every AIGroup held by a GroupManager as its own XML element under a parent node. Scalar
 * settings are stored directly, while links to objects (members and wave point) become the numeric
 * IDs that IDTable assigns. The formation is stored as a position in the shared formation list.
 */
using System;
using System.Xml;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla.Formations;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Handles export of AIGroups
	/// </summary>
	public class AIGroupExporter
	{
		public AIGroupExporter()
		{}

		public void Serialize(XmlNode kParent, GroupManager groups, IDTable idTable)
		{
			foreach (ITraitHolderGroup it in groups)
			{
				// Other group kinds in the manager are skipped and get no element.
				if (it is AIGroup)
				{
					XmlElement groupNode = XmlHelper.AppendElement(kParent, DataLabel.AIGroup);
					SerializeAIGroup(groupNode, (AIGroup) it, idTable);
				}
			}
		}

		private void SerializeAIGroup(XmlNode kParent, AIGroup group, IDTable idTable)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, group.Name);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Priority, group.Priority);

			XmlElement membersNode = XmlHelper.SafeCreateElement(kParent, DataLabel.Members);
			// Each member becomes one Entry element holding its IDTable number, in the order the
			// group enumerates them.
			foreach (ITraitHolder it in group)
				XmlHelper.AppendElementWithText(membersNode, TeslaLabel.Entry, idTable[it].ToString());

			// Stores the index of the group's formation in the list loaded by FormationUtils, so a
			// reader must use the same list in the same order.
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Formation, FormationUtils.GetAvailableFormations().IndexOf(group.Formation));

			XmlHelper.SafeReplaceValue(kParent, DataLabel.WaveCount, group.WaveCount);
			// AutoWave is written as 1 or 0 rather than as a boolean.
			if (group.AutoWave)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.AutoWave, 1);
			}
			else
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.AutoWave, 0);
			}

			XmlHelper.SafeReplaceValue(kParent, DataLabel.WavePoint, idTable[group.WavePoint].ToString());
			XmlHelper.SafeReplaceValue(kParent, DataLabel.RespawnRadius, group.RespawnRadius);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Incremental, group.Incremental);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.DelayLength, group.DelayLength);
		}


	}
}
