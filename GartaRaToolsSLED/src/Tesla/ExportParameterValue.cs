/*
 * Writes parameter values and priority groups into XML nodes. ParameterValueExporter checks the
 * runtime type of a Parameter to pick how its value goes under a Value child: as a raw number or
 * string, as an index into the active document's variables, goals or enumeration options, as an
 * integer id from the IDTable, or as nested XML for game-specific data. PriorityGroupExporter
 * walks a GroupManager and writes each priority group's name, member ids and active flag. Both
 * classes take the same IDTable, so a given item is written with the same id wherever it is
 * referenced.
 */
using System;
using System.Xml;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla.AI;
using GartaRa.Tools.SLED.Tesla.RadioChatter;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Tesla
{
	public class ParameterValueExporter
	{
		/// <summary>
		/// The private constructor leaves SerializeParameter as the only way to use this class.
		/// </summary>
		private ParameterValueExporter()
		{
		}

		public static void SerializeParameter(XmlNode kParent, Parameter value, IDTable idTable)
		{
            if (value is NumericParameter)
            {
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value,
                    ((NumericParameter)value).Value.ToString());
            }
            else if (value is StringParameter)
            {
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value,
                    ((StringParameter)value).Value);
            }
            else if (value is VariableParameter)
            {
                VariableParameter p = (VariableParameter)value;
                // Variables are matched by name, and the value written is the variable's position
                // in the active document's list.
                int iIndex = MainForm.ActiveSLEDDoc.Variables.IndexOfByName(p.Value);
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, iIndex);
            }
            else if (value is GlobalFlagParameter)
            {
                GlobalFlagParameter p = (GlobalFlagParameter)value;
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, p.Value);
            }
            else if (value is GoalParameter)
            {
                GoalParameter p = (GoalParameter)value;
                // Goals are written as their position in the active document's goal list.
                int index = MainForm.ActiveSLEDDoc.Goals.IndexOf(p.Value);
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, index);
            }
            else if (value is EnumerationParameter)
            {
                EnumerationParameter p = (EnumerationParameter)value;
                EnumerationTemplate et = App.GameSchema.GetEnumerationTemplateByName(p.EnumName);
                // Include 0 for undefined values
                int iIndex = et.Options.IndexOf(p.Value) + 1;
                // For example, a value at position 1 among three options is written as 2, which
                // leaves 0 for a value that has no defined option.
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, iIndex);
            }
            else if (value is ObjectParameter)
            {
                ObjectParameter p = (ObjectParameter)value;
                // Object, target group and airfield references are written as their IDTable id,
                // which is the same id used for priority group members.
                int iIndex = idTable[p.Item];
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, iIndex);
            }
            else if (value is TargetGroupParameter)
            {
                TargetGroupParameter p = (TargetGroupParameter)value;
                int iIndex = idTable[p.Value];
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, iIndex);
            }
            else if (value is AirfieldParameter)
            {
                AirfieldParameter p = (AirfieldParameter)value;
                int iIndex = idTable[p.Value];
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, iIndex);
            }
            else if (value is GameSpecificParameter)
            {
                GameSpecificParameter p = (GameSpecificParameter)value;
                // Game-specific data is chosen by its type name, and any name other than "AI" or
                // "RadioChatter" writes nothing.
                if (p.GameSpecificType.Name.Equals("AI"))
                {
                    StateMachineCollection sms = (StateMachineCollection)p.Data;
                    // The state machines get the idTable, so their references use the same ids as
                    // the rest of the export.
                    XmlNode kTemp = XmlHelper.SafeCreateElement(kParent, DataLabel.Value);
                    sms.Serialize(kTemp, idTable);
                }
                else if (p.GameSpecificType.Name.Equals("RadioChatter"))
                {
                    RadioChatterData rcd = (RadioChatterData)p.Data;
                    XmlElement xnTemp = XmlHelper.SafeCreateElement(kParent, DataLabel.Value);
                    rcd.Serialize(xnTemp);
                }
            }
            else
			{
				// Any other parameter type falls back to its ToString text.
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, value.ToString());
			}
		}
	}


	public class PriorityGroupExporter
	{
		public PriorityGroupExporter()
		{
		}

		public void Serialize(XmlNode kParent, GroupManager groups, IDTable idTable)
		{
			// Groups in the GroupManager that are not PriorityGroup are skipped.
			foreach (ITraitHolderGroup group in groups)
			{
				if (group is PriorityGroup)
				{
					// A new element is appended for each group, so every group gets its own
					// sibling node.
					XmlNode kTmp = XmlHelper.AppendElement(kParent, DataLabel.PriorityGroup);
					SerializePriorityGroup(kTmp, (PriorityGroup)group, idTable);
				}
			}

		}

		private void SerializePriorityGroup(XmlNode kParent, PriorityGroup group, IDTable idTable)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, group.Name);

			XmlNode kMembers = XmlHelper.SafeCreateElement(kParent, DataLabel.Members);
			foreach (ITraitHolder holder in group)
			{
				// Each member becomes an Entry element that holds its IDTable id as text, in the
				// group's enumeration order.
				XmlHelper.AppendElementWithText(kMembers, TeslaLabel.Entry, idTable[holder].ToString());
			}

			XmlHelper.SafeReplaceValue(kParent, DataLabel.IsPriorityGroupActive, group.Active);
		}
	}
}
