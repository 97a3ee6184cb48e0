/*
 * Converts one editor Condition into the Tesla mission XML by writing fields onto a
 * caller-supplied node. The single Serialize method writes the Enabled, DebugOnly and full-text
 * values, creates a Parameters child element, then matches the condition's template name against a
 * fixed chain of names. Each match writes an export template name and a chosen subset of
 * parameters into that child. Many editor templates split into Object or Group export names
 * depending on what ParameterIsObject reports for a key parameter. A few branches write a
 * parameter and then read its value back from the XML to OR in a high bit. Unmatched templates
 * fall through to a generic branch that writes the name unchanged and every parameter.
 */
using System.Xml;

using System.Collections;

using GartaRa.Common.Utils;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Writes Condition objects into the Tesla mission XML format.
	/// </summary>
	public class ConditionExporter : StatementExporterBase
	{
		#region -- Construction --

		/// <summary>
		/// Declares no fields of its own, so one instance can export any number of conditions in
		/// turn. The template-name, parameter and object-check helpers it calls come from
		/// StatementExporterBase.
		/// </summary>
		public ConditionExporter()
		{
            // NOP
		}

		#endregion

        /// <summary>
        /// Writes everything into kParent and its new Parameters child. The if/else chain compares
        /// c.Template.Name with string.Equals, which is ordinal and case-sensitive. Only the first
        /// matching branch runs, and anything unmatched reaches the final else. Parameter lookups
        /// cast the stored entry, so an entry of another type throws InvalidCastException. The
        /// names passed to SerializeTemplateName can differ from the editor template name, for
        /// example gaining an Object or Group word.
        /// </summary>
        public void Serialize( XmlNode kParent, Condition c )
        {
            // These three values are written for every condition before any template branch runs,
            // so they appear whatever the template is. FullText takes the condition's own ToString
            // output.
            XmlHelper.SafeReplaceValue( kParent, DataLabel.Enabled, c.Enabled );
            XmlHelper.SafeReplaceValue( kParent, DataLabel.DebugOnly, c.DebugOnly );
			XmlHelper.SafeReplaceValue( kParent, TeslaLabel.FullText, c.ToString() );

			// Created once per condition. Every SerializeParameter call below appends into this
			// element, and the bit-patching steps later search inside it with XPath. kParent
			// itself receives only the template name and the three values above.
			XmlElement parameters = XmlHelper.SafeCreateElement( kParent, DataLabel.Parameters );

			// The editor's single "destroyed by" template is exported as one of two templates. The
			// choice depends only on whether the destroyer parameter is an object. Both variants
			// write the same target and destroyer parameters, so only the template name differs.
			if ( c.Template.Name.Equals( "When Object Destroyed By" ) )
			{
				if ( ParameterIsObject( (Parameter)c.Parameters[ "destroyer" ] ) )
				{
					SerializeTemplateName( kParent, "When Object Destroyed By Object" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
				else
				{
					SerializeTemplateName( kParent, "When Object Destroyed By Group" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
			}
			else if ( c.Template.Name.Equals( "If Object Destroyed By" ) )
			{
				// Mirrors the When branch above with the If prefix. The destroyer parameter alone
				// decides between Object and Group.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "destroyer" ] ) )
				{
					SerializeTemplateName( kParent, "If Object Destroyed By Object" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
				else 
				{
					SerializeTemplateName( kParent, "If Object Destroyed By Group" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
			}
			else if ( c.Template.Name.Equals( "When Object Destroyed By DT" ) )
			{
				// The DT forms have no Object/Group split. Each writes target, type and the
				// parameter named attacker, in that order, under an unchanged template name.
				SerializeTemplateName( kParent, "When Object Destroyed By DT" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "type", (Parameter)c.Parameters[ "type" ] );
				SerializeParameter( parameters, "attacker", (Parameter)c.Parameters[ "attacker" ] );
			}
			else if ( c.Template.Name.Equals( "If Object Destroyed By DT" ) )
			{
				SerializeTemplateName( kParent, "If Object Destroyed By DT" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "type", (Parameter)c.Parameters[ "type" ] );
				SerializeParameter( parameters, "attacker", (Parameter)c.Parameters[ "attacker" ] );
			}
			else if ( c.Template.Name.Equals( "When Group Destroyed" ) )
			{
				// Group destruction carries groupcheck and number alongside the group itself. The
				// When and If forms differ only in their template name.
				SerializeTemplateName( kParent, "When Group Destroyed" );
				SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
                SerializeParameter( parameters, "groupcheck", (Parameter)c.Parameters[ "groupcheck" ] );
				SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
			}
			else if ( c.Template.Name.Equals( "If Group Destroyed" ) )
			{
				SerializeTemplateName( kParent, "If Group Destroyed" );
				SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
                SerializeParameter( parameters, "groupcheck", (Parameter)c.Parameters[ "groupcheck" ] );
				SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
			}
			else if ( c.Template.Name.Equals( "When Object in Group Destroyed By" ) )
			{
				// The destroyer parameter decides the variant here as well. Both variants write
				// group and destroyer.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "destroyer" ] ) )
				{
					SerializeTemplateName( kParent, "When Object in Group Destroyed By Object" );
					SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
				else
				{
					SerializeTemplateName( kParent, "When Object in Group Destroyed By Group" );
					SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
			}
			else if ( c.Template.Name.Equals( "If Object in Group Destroyed By" ) )
			{
				if ( ParameterIsObject( (Parameter)c.Parameters[ "destroyer" ] ) )
				{
					SerializeTemplateName( kParent, "If Object in Group Destroyed By Object" );
					SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
				else
				{
					SerializeTemplateName( kParent, "If Object in Group Destroyed By Group" );
					SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
					SerializeParameter( parameters, "destroyer", (Parameter)c.Parameters[ "destroyer" ] );
				}
			}
			else if ( c.Template.Name.Equals( "When Object Damaged" ) )
			{
				// Damage conditions pass target, number and type straight through, with no
				// Object/Group split.
				SerializeTemplateName( kParent, "When Object Damaged" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
				SerializeParameter( parameters, "type", (Parameter)c.Parameters[ "type" ] );
			}
			else if ( c.Template.Name.Equals( "If Object Damaged" ) )
			{
				SerializeTemplateName( kParent, "If Object Damaged" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
				SerializeParameter( parameters, "type", (Parameter)c.Parameters[ "type" ] );
			}
			else if ( c.Template.Name.Equals( "When Shot At By" ) )
			{
				// Two checks give four template names. Target is tested first, then the parameter
				// named attacker. For example, an object target with a group on the other side
				// yields "When Object Shot At By Group". The parameters are written once after the
				// chain, so every variant gets the same two.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
					{
						SerializeTemplateName( kParent, "When Object Shot At By Object" );
					}
					else
					{
						SerializeTemplateName( kParent, "When Object Shot At By Group" );
					}
				}
				else if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
				{
					SerializeTemplateName( kParent, "When Group Shot At By Object" );
				}
				else
				{
					SerializeTemplateName( kParent, "When Group Shot At By Group" );
				}
				// These writes run after the name is chosen and are shared by all four variants.
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "attacker", (Parameter)c.Parameters[ "attacker" ] );
			}
			else if ( c.Template.Name.Equals( "If Shot At By" ) )
			{
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
					{
						SerializeTemplateName( kParent, "If Object Shot At By Object" );
					}
					else
					{
						SerializeTemplateName( kParent, "If Object Shot At By Group" );
					}
				}
				else if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
				{
					SerializeTemplateName( kParent, "If Group Shot At By Object" );
				}
				else
				{
					SerializeTemplateName( kParent, "If Group Shot At By Group" );
				}
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "attacker", (Parameter)c.Parameters[ "attacker" ] );
			}
			else if ( c.Template.Name.Equals( "When Hit By" ) )
			{
				// Uses the same four-way naming as Shot At By and also writes the type parameter.
				// The damagecheck step below depends on that type entry already being in the XML.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
					{
						SerializeTemplateName( kParent, "When Object Hit By Object" );
					}
					else
					{
						SerializeTemplateName( kParent, "When Object Hit By Group" );
					}
				}
				else if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
				{
					SerializeTemplateName( kParent, "When Group Hit By Object" );
				}
				else
				{
					SerializeTemplateName( kParent, "When Group Hit By Group" );
				}
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "attacker", (Parameter)c.Parameters[ "attacker" ] );
				SerializeParameter( parameters, "type", (Parameter)c.Parameters[ "type" ] );

				// damagecheck is not written as a parameter of its own. When its value is exactly
				// "was not damaged", bit 0x10000000 is ORed into the already-written type value.
				// This step must follow the type SerializeParameter call, because it reads the
				// value back from the XML rather than from the Condition.
				if ( ((EnumerationParameter)c.Parameters["damagecheck"]).Value == "was not damaged" )
				{
					// Reads the value child of the parameter element whose name is type, using an
					// XPath relative to the Parameters element.
					int iTypeValue = XmlHelper.GetIntValue( parameters, DataLabel.Parameter + "[name='type']/value" );
					// With a type value of 3, the result is 0x10000003, which is 268435459.
					// Because the OR only sets a bit, running it on a value that already has the
					// bit leaves it unchanged.
					iTypeValue |= 0x10000000;
					// Finds the same parameter element again so its value child can be replaced
					// with the patched integer.
					XmlElement param = XmlHelper.SafeSelectElement( parameters, DataLabel.Parameter + "[name='type']" );
					XmlHelper.SafeReplaceValue( param, "value", iTypeValue );
				}
			}
			else if ( c.Template.Name.Equals( "If Hit By" ) )
			{
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
					{
						SerializeTemplateName( kParent, "If Object Hit By Object" );
					}
					else
					{
						SerializeTemplateName( kParent, "If Object Hit By Group" );
					}
				}
				else if ( ParameterIsObject( (Parameter)c.Parameters[ "attacker" ] ) )
				{
					SerializeTemplateName( kParent, "If Group Hit By Object" );
				}
				else
				{
					SerializeTemplateName( kParent, "If Group Hit By Group" );
				}
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				SerializeParameter( parameters, "attacker", (Parameter)c.Parameters[ "attacker" ] );
				SerializeParameter( parameters, "type", (Parameter)c.Parameters[ "type" ] );

				// Same damagecheck handling as the When Hit By branch. The bit is ORed into the
				// written type value only for "was not damaged", and only after type has been
				// serialized.
				if ( ((EnumerationParameter)c.Parameters["damagecheck"]).Value == "was not damaged" )
				{
					int iTypeValue = XmlHelper.GetIntValue( parameters, DataLabel.Parameter + "[name='type']/value" );
					iTypeValue |= 0x10000000;
					XmlElement param = XmlHelper.SafeSelectElement( parameters, DataLabel.Parameter + "[name='type']" );
					XmlHelper.SafeReplaceValue( param, "value", iTypeValue );
				}
			}
			else if ( c.Template.Name.Equals( "When Time Elapsed" ) )
			{
				// Time conditions carry only a duration parameter.
				SerializeTemplateName( kParent, "When Time Elapsed" );
				SerializeParameter( parameters, "duration", (Parameter)c.Parameters[ "duration" ] );
			}
			else if ( c.Template.Name.Equals( "If Time Elapsed" ) )
			{
				SerializeTemplateName( kParent, "If Time Elapsed" );
				SerializeParameter( parameters, "duration", (Parameter)c.Parameters[ "duration" ] );
			}
			else if ( c.Template.Name.Equals( "When Took Off" ) )
			{
				// An object target writes only target. A group target also writes groupcheck and
				// number, so the exported parameter count depends on the branch taken.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					SerializeTemplateName( kParent, "When Object Took Off" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				}
				else
				{
					SerializeTemplateName( kParent, "When Group Took Off" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
                    SerializeParameter( parameters, "groupcheck", (Parameter)c.Parameters[ "groupcheck" ] );
					SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
				}
			}
			else if ( c.Template.Name.Equals( "If Took Off" ) )
			{
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					SerializeTemplateName( kParent, "If Object Took Off" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				}
				else
				{
					SerializeTemplateName( kParent, "If Group Took Off" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
                    SerializeParameter( parameters, "groupcheck", (Parameter)c.Parameters[ "groupcheck" ] );
					SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
				}
			}
			else if ( c.Template.Name.Equals( "If Plane Is Landing" ) )
			{
                // There is no Object/Group split here. The target is written under the unchanged
                // name.
                SerializeTemplateName( kParent, "If Plane Is Landing" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}
            else if ( c.Template.Name.Equals( "When Landed" ) )
			{
				// Follows the Took Off pattern: target alone for an object, and target, groupcheck
				// and number for a group.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					SerializeTemplateName( kParent, "When Object Landed" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				}
				else
				{
					SerializeTemplateName( kParent, "When Group Landed" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
                    SerializeParameter( parameters, "groupcheck", (Parameter)c.Parameters[ "groupcheck" ] );
					SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
				}
			}
			else if ( c.Template.Name.Equals( "If Landed" ) )
			{
				// If form of Landed, with the same parameter sets for each variant.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "target" ] ) )
				{
					SerializeTemplateName( kParent, "If Object Landed" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
				}
				else
				{
					SerializeTemplateName( kParent, "If Group Landed" );
					SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
                    SerializeParameter( parameters, "groupcheck", (Parameter)c.Parameters[ "groupcheck" ] );
					SerializeParameter( parameters, "number", (Parameter)c.Parameters[ "number" ] );
				}
			}
			else if ( c.Template.Name.Equals( "When Ammo at Level" ) )
			{
				// Only the name depends on the entity check. Entity, ammotype and amount are
				// written for both variants.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "entity" ] ) )
				{
					SerializeTemplateName( kParent, "When Object Ammo at Level" );
				}
				else
				{
					SerializeTemplateName( kParent, "When Group Ammo at Level" );
				}
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );			
				SerializeParameter( parameters, "ammotype", (Parameter)c.Parameters[ "ammotype" ] );
				SerializeParameter( parameters, "amount", (Parameter)c.Parameters[ "amount" ] );
			}
			else if ( c.Template.Name.Equals( "If Ammo at Level" ) )
			{
				// If form of the ammo condition, with the same three parameters in both variants.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "entity" ] ) )
				{
					SerializeTemplateName( kParent, "If Object Ammo at Level" );
				}
				else
				{
					SerializeTemplateName( kParent, "If Group Ammo at Level" );
				}
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );			
				SerializeParameter( parameters, "ammotype", (Parameter)c.Parameters[ "ammotype" ] );
				SerializeParameter( parameters, "amount", (Parameter)c.Parameters[ "amount" ] );
			}
			else if ( c.Template.Name.Equals( "When In Range" ) )
			{
                // comptype is read once and decides In Range versus Out of Range. Only the exact
                // string "Inside" gives In Range, and any other value, including a differently
                // cased one, gives Out of Range.
                EnumerationParameter comptype = (EnumerationParameter)c.Parameters["comptype"];
				if ( ParameterIsObject( (Parameter)c.Parameters[ "entity" ] ) )
				{
                    if (comptype.Value.Equals("Inside"))
                    {
					    SerializeTemplateName( kParent, "When Object In Range" );
                    }
                    else
                    {
                        SerializeTemplateName(kParent, "When Object Out of Range");
                    }
				}
				else
				{
                    // Group branch, with the same Inside test as the object branch.
                    if (comptype.Value.Equals("Inside"))
                    {
                        SerializeTemplateName(kParent, "When Group In Range");
                    }
                    else
                    {
                        SerializeTemplateName(kParent, "When Group Out of Range");
                    }
				}
                // Entity and distance must be written before the checktype step, which patches the
                // distance value already in the XML.
                SerializeParameter(parameters, "entity", (Parameter)c.Parameters["entity"]);			
				SerializeParameter( parameters, "distance", (Parameter)c.Parameters[ "distance" ] );
                // When checktype is exactly "Cylinder", bit 0x10000000 is ORed into the written
                // distance. For example, 500 (0x1F4) becomes 0x100001F4, which is 268435956. Any
                // other checktype leaves the distance as written. checktype itself is never
                // exported.
                if (((EnumerationParameter)c.Parameters["checktype"]).Value == "Cylinder")
                {
                    int iDistValue = XmlHelper.GetIntValue(parameters, DataLabel.Parameter + "[name='distance']/value");
                    iDistValue |= 0x10000000;
                    XmlElement param = XmlHelper.SafeSelectElement(parameters, DataLabel.Parameter + "[name='distance']");
                    XmlHelper.SafeReplaceValue(param, "value", iDistValue);
                }

                // target is written after the patch. The XPath selects only the distance entry, so
                // this order has no effect on the patch.
                SerializeParameter(parameters, "target", (Parameter)c.Parameters["target"]);
			}
			else if ( c.Template.Name.Equals( "If In Range" ) )
			{
                // Mirrors When In Range: comptype chooses In or Out of Range, the entity check
                // chooses Object or Group, and "Cylinder" patches distance.
                EnumerationParameter comptype = (EnumerationParameter)c.Parameters["comptype"];
                if (ParameterIsObject((Parameter)c.Parameters["entity"]))
                {
                    if (comptype.Value.Equals("Inside"))
                    {
                        SerializeTemplateName(kParent, "If Object In Range");
                    }
                    else
                    {
                        SerializeTemplateName(kParent, "If Object Out of Range");
                    }
                }
                else
                {
                    if (comptype.Value.Equals("Inside"))
                    {
                        SerializeTemplateName(kParent, "If Group In Range");
                    }
                    else
                    {
                        SerializeTemplateName(kParent, "If Group Out of Range");
                    }
                }
                SerializeParameter(parameters, "entity", (Parameter)c.Parameters["entity"]);
                SerializeParameter(parameters, "distance", (Parameter)c.Parameters["distance"]);
                // The distance parameter must already exist under Parameters here, or there is
                // nothing for this patch to read and replace.
                if (((EnumerationParameter)c.Parameters["checktype"]).Value == "Cylinder")
                {
                    int iDistValue = XmlHelper.GetIntValue(parameters, DataLabel.Parameter + "[name='distance']/value");
                    iDistValue |= 0x10000000;
                    XmlElement param = XmlHelper.SafeSelectElement(parameters, DataLabel.Parameter + "[name='distance']");
                    XmlHelper.SafeReplaceValue(param, "value", iDistValue);
                }
                SerializeParameter(parameters, "target", (Parameter)c.Parameters["target"]);

			}
			else if ( c.Template.Name.Equals( "When AI Waypoint Reached" ) )
			{
				// The waypoint conditions split on the entity parameter. Both variants write
				// entity and waypoint.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "entity" ] ) )
				{
					SerializeTemplateName( kParent, "When Object Waypoint Reached" );
				}
				else
				{
					SerializeTemplateName( kParent, "When Group Waypoint Reached" );
				}
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );
				SerializeParameter( parameters, "waypoint", (Parameter)c.Parameters[ "waypoint" ] );
			}
			else if ( c.Template.Name.Equals( "If AI Waypoint Reached" ) )
			{
				// If form, with the same parameters in both variants.
				if ( ParameterIsObject( (Parameter)c.Parameters[ "entity" ] ) )
				{
					SerializeTemplateName( kParent, "If Object Waypoint Reached" );
				}
				else
				{
					SerializeTemplateName( kParent, "If Group Waypoint Reached" );
				}
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );
				SerializeParameter( parameters, "waypoint", (Parameter)c.Parameters[ "waypoint" ] );
			}
			else if ( c.Template.Name.Equals( "When Variable Changed" ) )
			{
				// Writes the variable, the comparison op and the value, passed through as they are
				// stored.
				SerializeTemplateName( kParent, "When Variable Changed" );
				SerializeParameter( parameters, "var", (Parameter)c.Parameters[ "var" ] );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}
			else if ( c.Template.Name.Equals( "Global Variable Compare" ) )
			{
				// Exported under a different template name, "Global Flag set", and its first
				// parameter is looked up and written under the key flag rather than var.
				SerializeTemplateName( kParent, "Global Flag set" );
				SerializeParameter( parameters, "flag", (Parameter)c.Parameters[ "flag" ] );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}
			else if ( c.Template.Name.Equals( "Variable to Value Compare" ) )
			{
				// The editor name has no If prefix, but the exported name gains one. The
				// var/op/value parameters are unchanged.
				SerializeTemplateName( kParent, "If Variable to Value Compare" );
				SerializeParameter( parameters, "var", (Parameter)c.Parameters[ "var" ] );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}
			else if ( c.Template.Name.Equals( "Variable to Variable Compare" ) )
			{
				// Both operands are variables, written as var1 and var2 around op.
				SerializeTemplateName( kParent, "If Variable to Variable Compare" );
				SerializeParameter( parameters, "var1", (Parameter)c.Parameters[ "var1" ] );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "var2", (Parameter)c.Parameters[ "var2" ] );
			}
			else if ( c.Template.Name.Equals( "If Goal State Is" ) )
			{
				// Writes the goal and the goal state to test.
				SerializeTemplateName( kParent, "If Goal State Is" );
				SerializeParameter( parameters, "goal", (Parameter)c.Parameters[ "goal" ] );
				SerializeParameter( parameters, "goalstate", (Parameter)c.Parameters[ "goalstate" ] );
			}
			else if ( c.Template.Name.Equals( "When Object Exited Gameplay Area" ) )
			{
				// These gameplay-area and map-exit templates already name Object or Group
				// themselves. They map one-to-one and write only target.
				SerializeTemplateName( kParent, "When Object Exited Gameplay Area" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}
			else if ( c.Template.Name.Equals( "If Object Exited Gameplay Area" ) )
			{
				SerializeTemplateName( kParent, "If Object Exited Gameplay Area" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}			
			else if ( c.Template.Name.Equals( "When Object Exited Map" ) )
			{
				SerializeTemplateName( kParent, "When Object Exited Map" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}
			else if ( c.Template.Name.Equals( "If Object Exited Map" ) )
			{
				SerializeTemplateName( kParent, "If Object Exited Map" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}
			else if ( c.Template.Name.Equals( "When Group Exited Gameplay Area" ) )
			{
				// Group forms of the area and map exits, also target only.
				SerializeTemplateName( kParent, "When Group Exited Gameplay Area" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}
			else if ( c.Template.Name.Equals( "If Group Exited Gameplay Area" ) )
			{
				SerializeTemplateName( kParent, "If Group Exited Gameplay Area" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}			
			else if ( c.Template.Name.Equals( "When Group Exited Map" ) )
			{
				SerializeTemplateName( kParent, "When Group Exited Map" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}
			else if ( c.Template.Name.Equals( "If Group Exited Map" ) )
			{
				SerializeTemplateName( kParent, "If Group Exited Map" );
				SerializeParameter( parameters, "target", (Parameter)c.Parameters[ "target" ] );
			}
			else if ( c.Template.Name.Equals( "When Wave Created" ) )
			{
				// The wave conditions each write only the group parameter, under unchanged names.
				SerializeTemplateName( kParent, "When Wave Created" );
				SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
			}
			else if ( c.Template.Name.Equals( "If Wave Created" ) )
			{
				SerializeTemplateName( kParent, "If Wave Created" );
				SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
			}
			else if ( c.Template.Name.Equals( "When Wave Destroyed" ) )
			{
				SerializeTemplateName( kParent, "When Wave Destroyed" );
				SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
			}
			else if ( c.Template.Name.Equals( "If Wave Destroyed" ) )
			{
				SerializeTemplateName( kParent, "If Wave Destroyed" );
				SerializeParameter( parameters, "group", (Parameter)c.Parameters[ "group" ] );
			}
			else if ( c.Template.Name.Equals( "When Mission Won" ) )
			{
				SerializeTemplateName( kParent, "When Mission Won" );
                // The team number is written as a string one lower than the editor value. For
                // example, team 1 becomes "0" and team 2 becomes "1". A stored 0 would export as
                // "-1". The parameter goes through SerializeParameterString, not
                // SerializeParameter, and the cast requires a NumericParameter.
                SerializeParameterString(parameters, "team", (((NumericParameter)c.Parameters["team"]).Value - 1).ToString());
			}
			else if ( c.Template.Name.Equals( "When Mission Lost" ) )
			{
				SerializeTemplateName( kParent, "When Mission Lost" );
                // Same one-lower team conversion as When Mission Won.
                SerializeParameterString(parameters, "team", (((NumericParameter)c.Parameters["team"]).Value - 1).ToString());
			}
			else if ( c.Template.Name.Equals( "Save Game Count" ) )
			{
				// The save and load counters take only op and value, with no entity parameter.
				SerializeTemplateName( kParent, "Save Game Count" );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}
			else if ( c.Template.Name.Equals( "Load Game Count" ) )
			{
				SerializeTemplateName( kParent, "Load Game Count" );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}			
			else if ( c.Template.Name.Equals( "When Wingmante Command Issued" ) )
			{
				// Player and command are both passed through under the unchanged template name.
				SerializeTemplateName( kParent, "When Wingmante Command Issued" );
				SerializeParameter( parameters, "player", (Parameter)c.Parameters[ "player" ] );
				SerializeParameter( parameters, "command", (Parameter)c.Parameters[ "command" ] );
			}
			else if ( c.Template.Name.Equals( "When Controller Command Issued" ) )
			{
				SerializeTemplateName( kParent, "When Controller Command Issued" );
				SerializeParameter( parameters, "player", (Parameter)c.Parameters[ "player" ] );
				SerializeParameter( parameters, "command", (Parameter)c.Parameters[ "command" ] );
			}
			else if ( c.Template.Name.Equals( "If Using Advanced Flight Controls" ) )
			{
				// Only the player parameter is written.
				SerializeTemplateName( kParent, "If Using Advanced Flight Controls" );
				SerializeParameter( parameters, "player", (Parameter)c.Parameters[ "player" ] );
			}	
			else if ( c.Template.Name.Equals( "If Object Altitude" ) )
			{
				// The altitude and speed tests each compare an entity's reading with value using
				// op.
				SerializeTemplateName( kParent, "If Object Altitude" );
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}
			else if ( c.Template.Name.Equals( "If Object Speed" ) )
			{
				SerializeTemplateName( kParent, "If Object Speed" );
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}	
			else if ( c.Template.Name.Equals( "When Missile Fired By" ) )
			{
				// The missile conditions write only the entity parameter.
				SerializeTemplateName( kParent, "When Missile Fired By" );
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );
			}
			else if ( c.Template.Name.Equals( "If Missile Fired By" ) )
			{
				SerializeTemplateName( kParent, "If Missile Fired By" );
				SerializeParameter( parameters, "entity", (Parameter)c.Parameters[ "entity" ] );
			}
			else if ( c.Template.Name.Equals( "When Timer Value" ) )
			{
				// The timer tests carry op and value with no entity.
				SerializeTemplateName( kParent, "When Timer Value" );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}
			else if ( c.Template.Name.Equals( "If Timer Value" ) )
			{
				SerializeTemplateName( kParent, "If Timer Value" );
				SerializeParameter( parameters, "op", (Parameter)c.Parameters[ "op" ] );
				SerializeParameter( parameters, "value", (Parameter)c.Parameters[ "value" ] );
			}		
		    else if ( c.Template.Name.Equals( "If Plane Stalled" ) )
		    {
				// This template's parameter is looked up and written under the key plane.
				SerializeTemplateName( kParent, "If Plane Stalled" );
				SerializeParameter( parameters, "plane", (Parameter)c.Parameters[ "plane" ] );
			}
			else
			{
				// The generic path writes the editor template name unchanged.
				SerializeTemplateName( kParent, c.Template.Name ); // for "when" and "if" conditions
				// Every parameter the condition holds is written, in whatever order the collection
				// enumerates them. None is dropped or renamed.
				foreach ( DictionaryEntry de in c.Parameters )
				{
					// Each entry's key becomes the parameter name through ToString, and its value
					// must be a Parameter or the cast throws.
					SerializeParameter( parameters, de.Key.ToString(), (Parameter)de.Value );
				}
			}
		}
	}
}
