/*
 * Converts one Statement into XML beneath a caller-supplied parent node. Serialize first writes
 * the statement's flags and full text, and creates a Parameters element. It then picks a branch by
 * the exact template name, and that branch writes the template name followed by a fixed, ordered
 * list of named parameters. Many branches append an ObjectGroup flag straight after the
 * object-style parameter it describes, through SerializeGroupOrObjectFlag. The Play Voice, Set
 * Score Count Variable and Modify Custom Properties branches build extra nodes from game-specific
 * data. A template name with no branch falls back to writing every parameter the statement holds.
 */
using System;
using System.Xml;
using System.Collections;
using GartaRa.Tools.SLED.Data;
using GartaRa.Common.Utils;
using GartaRa.Common;
using GartaRa.Tools.SLED.Tesla.CustomProperties;
using GartaRa.Tools.SLED.Tesla.RadioChatter;

namespace GartaRa.Tools.SLED.Tesla
{
    /// <summary>
    /// Keeps no state of its own. Template-name writing, parameter writing and the IDTable lookup
    /// used for custom properties come from StatementExporterBase, and this class adds the
    /// per-template layout on top of them.
    /// </summary>
    public class StatementExporter : StatementExporterBase
    {
        /// <summary>
        /// Nothing to set up here, so an instance is ready for Serialize as soon as the base class
        /// is constructed.
        /// </summary>
        public StatementExporter()
        {
        }

        /// <summary>
        /// Writes the statement into kParent itself rather than into a new child node. s.Template
        /// must be non-null because its Name is read in every branch. Every named branch indexes
        /// s.Parameters by a fixed key and casts the entry, so the parameter names stored in the
        /// statement must match the keys used here.
        /// </summary>
        public void Serialize( XmlNode kParent, Statement s )
        {
            // Enabled and DebugOnly are written before any template-specific output, so they sit
            // ahead of the template name and parameters whichever branch runs.
            XmlHelper.SafeReplaceValue( kParent, DataLabel.Enabled, s.Enabled );
            XmlHelper.SafeReplaceValue( kParent, DataLabel.DebugOnly, s.DebugOnly );

            // The full text comes from the statement's own ToString, independent of how its
            // parameters are laid out below.
            XmlHelper.SafeReplaceValue( kParent, TeslaLabel.FullText, s.ToString() );

            // The Parameters element is created before the dispatch, so it exists in the output
            // even for templates that write no parameters, such as Mission End.
            XmlElement kParameters = XmlHelper.SafeCreateElement( kParent, DataLabel.Parameters );

            // Each test is a case-sensitive string.Equals, and the chain stops at the first match.
            // The name passed to SerializeTemplateName is usually the same literal, but Damage
            // Object and Fade Screen To/From Black are written under different names.
            if ( s.Template.Name.Equals( "Pause/Unpause AI" ) )
            {
                SerializeTemplateName( kParent, "Pause/Unpause AI" );
                // Parameters are appended in call order. For a Pause/Unpause AI statement the
                // output reads entity, ObjectGroup, state, and the flag follows the parameter
                // whose item it classifies.
                SerializeParameter( kParameters, "entity", (Parameter)s.Parameters[ "entity" ] );
                // Adds the flag only when entity is an ObjectParameter, so with another parameter
                // type the output is just entity and state.
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "entity" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Set Visible/Hidden" ) )
            {
                SerializeTemplateName( kParent, "Set Visible/Hidden" );
                SerializeParameter( kParameters, "entity", (Parameter)s.Parameters[ "entity" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "entity" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Enable/Disable Priority Group" ) )
            {
                SerializeTemplateName( kParent, "Enable/Disable Priority Group" );
                // The flag here describes prioritygroup rather than an entity or target, and it
                // likewise follows that parameter directly.
                SerializeParameter( kParameters, "prioritygroup", (Parameter)s.Parameters[ "prioritygroup" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "prioritygroup" ] );
                SerializeParameter( kParameters, "active", (Parameter)s.Parameters[ "active" ] );
            }
            else if ( s.Template.Name.Equals( "Enable Searchlights" ) )
            {
                SerializeTemplateName( kParent, "Enable Searchlights" );
                SerializeParameter( kParameters, "entity", (Parameter)s.Parameters[ "entity" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "entity" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Destroy" ) )
            {
                // Destroy writes target, its ObjectGroup flag and then style. The Remove branch
                // below has the same layout without style.
                SerializeTemplateName( kParent, "Destroy" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "style", (Parameter)s.Parameters[ "style" ] );
            }
            else if ( s.Template.Name.Equals( "Remove" ) )
            {
                SerializeTemplateName( kParent, "Remove" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
            }
            else if ( s.Template.Name.Equals( "Damage Object" ) )
            {
                // The template name written out differs from the one matched: a statement whose
                // template is "Damage Object" is exported as "Damage Object by %". No ObjectGroup
                // flag is added for its target.
                SerializeTemplateName( kParent, "Damage Object by %" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "percentage", (Parameter)s.Parameters[ "percentage" ] );
            }
            else if ( s.Template.Name.Equals( "Move" ) )
            {
                SerializeTemplateName( kParent, "Move" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "waypoint", (Parameter)s.Parameters[ "waypoint" ] );
            }
            else if ( s.Template.Name.Equals( "Open/Close Factory Door" ) )
            {
                // No ObjectGroup flag is written for this template. The three parameters are
                // emitted in the order open, factory, door.
                SerializeTemplateName( kParent, "Open/Close Factory Door" );
                SerializeParameter( kParameters, "open", (Parameter)s.Parameters[ "open" ] );
                SerializeParameter( kParameters, "factory", (Parameter)s.Parameters[ "factory" ] );
                SerializeParameter( kParameters, "door", (Parameter)s.Parameters[ "door" ] );
            }
            else if ( s.Template.Name.Equals( "Set AI" ) )
            {
                SerializeTemplateName( kParent, "Set AI" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "AI", (Parameter)s.Parameters[ "AI" ] );
            }
            else if ( s.Template.Name.Equals( "Change Team" ) )
            {
                SerializeTemplateName( kParent, "Change Team" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "team", (Parameter)s.Parameters[ "team" ] );
            }
            else if ( s.Template.Name.Equals( "Set Formation" ) )
            {
                // flightgroup is written without an ObjectGroup flag, unlike target in the
                // surrounding Move, Set AI and Change Team branches.
                SerializeTemplateName( kParent, "Set Formation" );
                SerializeParameter( kParameters, "flightgroup", (Parameter)s.Parameters[ "flightgroup" ] );
                SerializeParameter( kParameters, "formation", (Parameter)s.Parameters[ "formation" ] );
            }
            else if ( s.Template.Name.Equals( "Set Goal State" ) )
            {
                SerializeTemplateName( kParent, "Set Goal State" );
                SerializeParameter( kParameters, "goal", (Parameter)s.Parameters[ "goal" ] );
                SerializeParameter( kParameters, "goalstate", (Parameter)s.Parameters[ "goalstate" ] );
            }
            else if ( s.Template.Name.Equals( "Set Variable Value" ) )
            {
                SerializeTemplateName( kParent, "Set Variable Value" );
                // variable, operator and value are written in that order. Set Random Variable
                // below follows the same shape, with min and max in place of operator and value.
                SerializeParameter( kParameters, "variable", (Parameter)s.Parameters[ "variable" ] );
                SerializeParameter( kParameters, "operator", (Parameter)s.Parameters[ "operator" ] );
                SerializeParameter( kParameters, "value", (Parameter)s.Parameters[ "value" ] );
            }
            else if ( s.Template.Name.Equals( "Set Random Variable" ) )
            {
                SerializeTemplateName( kParent, "Set Random Variable" );
                SerializeParameter( kParameters, "variable", (Parameter)s.Parameters[ "variable" ] );
                SerializeParameter( kParameters, "min", (Parameter)s.Parameters[ "min" ] );
                SerializeParameter( kParameters, "max", (Parameter)s.Parameters[ "max" ] );
            }
            else if ( s.Template.Name.Equals( "Set Score Count Variable" ) )
            {
                // The counter and variable parameters go through the normal path. The label
                // parameter is handled separately below.
                SerializeTemplateName( kParent, "Set Score Count Variable" );
                SerializeParameter( kParameters, "counter", (Parameter)s.Parameters[ "counter" ] );
                SerializeParameter( kParameters, "variable", (Parameter)s.Parameters[ "variable" ] );

                // The cast lets a null entry through to the null check on the next line. A
                // non-null entry of another parameter type would throw InvalidCastException here.
                GameSpecificParameter gsParameter = (GameSpecificParameter)s.Parameters[ "label" ];
                // The game-specific type name must be "RadioChatter" before Data is cast to
                // RadioChatterData. Any other type leaves the statement with no label parameter.
                if( gsParameter != null && gsParameter.GameSpecificType.Name.Equals( "RadioChatter" ) )
                {
                    RadioChatterData    dData = (RadioChatterData)gsParameter.Data;
                    // This is appended by hand instead of through SerializeParameter, because the
                    // value comes from the chatter data and not from the parameter itself. With no
                    // items, no label is written.
                    if ( dData.Items.Count > 0 )
                    {
                        XmlElement          kParam = XmlHelper.AppendElement( kParameters, DataLabel.Parameter );
                        XmlHelper.SafeReplaceValue( kParam, DataLabel.Name, "label" );
                        XmlHelper.SafeReplaceValue( kParam, DataLabel.Value, dData.Items[0] );
                    }
                }
            }
            else if ( s.Template.Name.Equals( "Set Timer Time" ) )
            {
                SerializeTemplateName( kParent, "Set Timer Time" );
                SerializeParameter( kParameters, "direction", (Parameter)s.Parameters[ "direction" ] );
                SerializeParameter( kParameters, "value", (Parameter)s.Parameters[ "value" ] );
            }
            else if ( s.Template.Name.Equals( "Set Timer Direction" ) )
            {
                SerializeTemplateName( kParent, "Set Timer Direction" );
                SerializeParameter( kParameters, "direction", (Parameter)s.Parameters[ "direction" ] );
            }
            else if ( s.Template.Name.Equals( "Play Voice" ) )
            {
                // target and state are written before the state value is adjusted, because the
                // adjustment reads state back out of the XML just produced.
                SerializeTemplateName( kParent, "Play Voice" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
                // The state value is adjusted only when ParameterIsObject reports false for
                // target. When it reports true, state stays exactly as SerializeParameter wrote
                // it.
                if( ParameterIsObject( (Parameter)s.Parameters[ "target" ] ) == false )
                {
                    // The path selects the Parameter child whose name child equals 'state', then
                    // takes its value child. This works only because state was appended just
                    // above.
                    int     nEnumVal = XmlHelper.GetIntValue( kParameters, DataLabel.Parameter + "[name='state']/value" );
                    // OR-ing sets the bit with value 8 and leaves the other bits as they were. For
                    // example, a stored 2 becomes 10, while a stored 9 stays 9 because that bit is
                    // already set.
                    nEnumVal |= 8;

                    // Selects the same state element again and overwrites its value with the
                    // adjusted number, so the output keeps a single state parameter.
                    XmlElement  kVoiceState = XmlHelper.SafeSelectElement( kParameters, DataLabel.Parameter + "[name='state']" );
                    XmlHelper.SafeReplaceValue( kVoiceState, "value", nEnumVal );
                }

                // Chatter is read only when the entry exists and its game-specific type is
                // RadioChatter. Otherwise the statement gets no chatter parameters at all.
                GameSpecificParameter   gsParameter = (GameSpecificParameter)s.Parameters[ "chatter" ];
                if ( gsParameter != null && gsParameter.GameSpecificType.Name.Equals( "RadioChatter" ) )
                {
                    RadioChatterData    dData = (RadioChatterData)gsParameter.Data;

                    // Counts how many chatter parameters have been appended. Each item becomes its
                    // own Parameter element, and all of them share the name "chatter".
                    int nParamNumber = 0;
                    foreach ( string sItem in dData.Items )
                    {
                        XmlElement  kParam = XmlHelper.AppendElement( kParameters, DataLabel.Parameter );
                        XmlHelper.SafeReplaceValue( kParam, DataLabel.Name, "chatter" );
                        XmlHelper.SafeReplaceValue( kParam, DataLabel.Value, sItem );
                        nParamNumber++;
                        // The counter is checked after the append, so at most four items are
                        // written. With six items the first four are exported; with two items both
                        // are exported; with none the loop writes nothing.
                        if ( nParamNumber >= 4 )
                        {
                            break;
                        }
                    }
                }
            }
            else if ( s.Template.Name.Equals( "Enable/Disable control button" ) )
            {
                SerializeTemplateName( kParent, "Enable/Disable control button" );
                SerializeParameter( kParameters, "playernum", (Parameter)s.Parameters[ "playernum" ] );
                SerializeParameter( kParameters, "controlbutton", (Parameter)s.Parameters[ "controlbutton" ] );
                SerializeParameter( kParameters, "enable", (Parameter)s.Parameters[ "enable" ] );
            }
            else if( s.Template.Name.Equals( "Enable/Disable Shadow" ) )
            {
                SerializeTemplateName( kParent, "Enable/Disable Shadow" );
                SerializeParameter( kParameters, "enable", (Parameter)s.Parameters[ "enable" ] );
                SerializeParameter( kParameters, "object", (Parameter)s.Parameters[ "object" ] );
            }
            else if ( s.Template.Name.Equals( "Play Effect" ) )
            {
                SerializeTemplateName( kParent, "Play Effect" );
                SerializeParameter( kParameters, "effect", (Parameter)s.Parameters[ "effect" ] );
                SerializeParameter( kParameters, "object", (Parameter)s.Parameters[ "object" ] );
            }
            else if ( s.Template.Name.Equals( "Play Sound Effect" ) )
            {
                SerializeTemplateName( kParent, "Play Sound Effect" );

                // A direct cast, so an entry of another type throws InvalidCastException. A null
                // entry fails on the .Value read below.
                EnumerationParameter    soundEffectParam = (EnumerationParameter)s.Parameters[ "soundeffect" ];
                // Writes the enumeration's Value as a plain string through
                // SerializeParameterString rather than through SerializeParameter, so soundeffect
                // takes a different path from the object, volume and looping parameters that
                // follow.
                SerializeParameterString( kParameters, "soundeffect", soundEffectParam.Value );

                SerializeParameter( kParameters, "object", (Parameter)s.Parameters[ "object" ] );
                SerializeParameter( kParameters, "volume", (Parameter)s.Parameters[ "volume" ] );
                SerializeParameter( kParameters, "looping", (Parameter)s.Parameters[ "looping" ] );
            }
            else if ( s.Template.Name.Equals( "Stop All Sounds" ) )
            {
                SerializeTemplateName( kParent, "Stop All Sounds" );
                SerializeParameter( kParameters, "object", (Parameter)s.Parameters[ "object" ] );
            }
            else if ( s.Template.Name.Equals( "Change Music State" ) )
            {
                SerializeTemplateName( kParent, "Change Music State" );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Suspend/Resume play control" ) )
            {
                SerializeTemplateName( kParent, "Suspend/Resume play control" );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Start/End Cutaway" ) )
            {
                SerializeTemplateName( kParent, "Start/End Cutaway" );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
                SerializeParameter( kParameters, "interrupt", (Parameter)s.Parameters[ "interrupt" ] );
            }
            else if ( s.Template.Name.Equals( "Fade Screen To/From Black" ) )
            {
                // Matched as "Fade Screen To/From Black" but exported under the shorter template
                // name "Fade Screen".
                SerializeTemplateName( kParent, "Fade Screen" );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Flash Screen" ) )
            {
                SerializeTemplateName( kParent, "Flash Screen" );
                SerializeParameter( kParameters, "time", (Parameter)s.Parameters[ "time" ] );
            }
            else if ( s.Template.Name.Equals( "Set Camera Shake Strength" ) )
            {
                SerializeTemplateName( kParent, "Set Camera Shake Strength" );
                SerializeParameter( kParameters, "spd", (Parameter)s.Parameters[ "spd" ] );
                SerializeParameter( kParameters, "dist", (Parameter)s.Parameters[ "dist" ] );
            }
            else if ( s.Template.Name.Equals( "Start/Stop Wave" ) )
            {
                SerializeTemplateName( kParent, "Start/Stop Wave" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Change Auto Wave Point" ) )
            {
                // Here target gets no ObjectGroup flag. The flag is attached to wavepoint instead
                // and follows it in the output.
                SerializeTemplateName( kParent, "Change Auto Wave Point" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "wavepoint", (Parameter)s.Parameters[ "wavepoint" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "wavepoint" ] );
            }
            else if ( s.Template.Name.Equals( "Set Targetable/Not targetable" ) )
            {
                SerializeTemplateName( kParent, "Set Targetable/Not targetable" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Set Damageable/Not Damageable" ) )
            {
                SerializeTemplateName( kParent, "Set Damageable/Not Damageable" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Set Invincible/Not Invincible" ) )
            {
                SerializeTemplateName( kParent, "Set Invincible/Not Invincible" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Set Repair/Rearm" ) )
            {
                // Only target and its flag are written, with no state parameter, unlike the
                // Targetable, Damageable and Invincible branches just above.
                SerializeTemplateName( kParent, "Set Repair/Rearm" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
            }
            else if ( s.Template.Name.Equals( "Set Important Health Gauge" ) )
            {
                SerializeTemplateName( kParent, "Set Important Health Gauge" );
                // playernum comes before entity, so the ObjectGroup flag appended afterwards still
                // follows entity directly.
                SerializeParameter( kParameters, "playernum", (Parameter)s.Parameters[ "playernum" ] );
                SerializeParameter( kParameters, "entity", (Parameter)s.Parameters[ "entity" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "entity" ] );
            }
            else if ( s.Template.Name.Equals( "Time Delay" ) )
            {
                SerializeTemplateName( kParent, "Time Delay" );
                SerializeParameter( kParameters, "delaylength", (Parameter)s.Parameters[ "delaylength" ] );
            }
            else if ( s.Template.Name.Equals( "Random Time Delay" ) )
            {
                SerializeTemplateName( kParent, "Random Time Delay" );
                SerializeParameter( kParameters, "mindelaylength", (Parameter)s.Parameters[ "mindelaylength" ] );
                SerializeParameter( kParameters, "maxdelaylength", (Parameter)s.Parameters[ "maxdelaylength" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Static Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Static Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "from", (Parameter)s.Parameters[ "from" ] );
                SerializeParameter( kParameters, "zoomspeed", (Parameter)s.Parameters[ "zoomspeed" ] );
                SerializeParameter( kParameters, "zoomdistance", (Parameter)s.Parameters[ "zoomdistance" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Drop and Watch" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Drop and Watch" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "distance", (Parameter)s.Parameters[ "distance" ] );
                SerializeParameter( kParameters, "placementhoriz", (Parameter)s.Parameters[ "placementhoriz" ] );
                SerializeParameter( kParameters, "placementvert", (Parameter)s.Parameters[ "placementvert" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Flyby Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Flyby Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "front", (Parameter)s.Parameters[ "front" ] );
                SerializeParameter( kParameters, "side", (Parameter)s.Parameters[ "side" ] );
                SerializeParameter( kParameters, "height", (Parameter)s.Parameters[ "height" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Circle Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Circle Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "distance", (Parameter)s.Parameters[ "distance" ] );
                SerializeParameter( kParameters, "speed", (Parameter)s.Parameters[ "speed" ] );
                SerializeParameter( kParameters, "placementvert", (Parameter)s.Parameters[ "placementvert" ] );
                SerializeParameter( kParameters, "startangle", (Parameter)s.Parameters[ "startangle" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Active Flyby Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Active Flyby Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "startradius", (Parameter)s.Parameters[ "startradius" ] );
                SerializeParameter( kParameters, "startangle", (Parameter)s.Parameters[ "startangle" ] );
                SerializeParameter( kParameters, "endradius", (Parameter)s.Parameters[ "endradius" ] );
                SerializeParameter( kParameters, "endangle", (Parameter)s.Parameters[ "endangle" ] );
                SerializeParameter( kParameters, "duration", (Parameter)s.Parameters[ "duration" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Locked Object View" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Locked Object View" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "distance", (Parameter)s.Parameters[ "distance" ] );
                SerializeParameter( kParameters, "placementdeghorz", (Parameter)s.Parameters[ "placementdeghorz" ] );
                SerializeParameter( kParameters, "placementdegvert", (Parameter)s.Parameters[ "placementdegvert" ] );
                SerializeParameter( kParameters, "cameradeghorz", (Parameter)s.Parameters[ "cameradeghorz" ] );
                SerializeParameter( kParameters, "cameradegvert", (Parameter)s.Parameters[ "cameradegvert" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Move To Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Move To Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "distance", (Parameter)s.Parameters[ "distance" ] );
                SerializeParameter( kParameters, "time", (Parameter)s.Parameters[ "time" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Watch Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Watch Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "attached", (Parameter)s.Parameters[ "attached" ] );
                SerializeParameter( kParameters, "distance", (Parameter)s.Parameters[ "distance" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Locked Watch Object" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Locked Watch Object" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "attached", (Parameter)s.Parameters[ "attached" ] );
                SerializeParameter( kParameters, "distance", (Parameter)s.Parameters[ "distance" ] );
                SerializeParameter( kParameters, "placementdeghorz", (Parameter)s.Parameters[ "placementdeghorz" ] );
                SerializeParameter( kParameters, "placementdegvert", (Parameter)s.Parameters[ "placementdegvert" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Enable Weapon Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Enable Weapon Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "time", (Parameter)s.Parameters[ "time" ] );
                SerializeParameter( kParameters, "mode", (Parameter)s.Parameters[ "mode" ] );
            }
            else if ( s.Template.Name.Equals( "Cutaway: Enable Eject Camera" ) )
            {
                SerializeTemplateName( kParent, "Cutaway: Enable Eject Camera" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
            }
            else if ( s.Template.Name.Equals( "Destroy Remaining Waves" ) )
            {
                SerializeTemplateName( kParent, "Destroy Remaining Waves" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
            }
            else if ( s.Template.Name.Equals( "Set Player Target" ) )
            {
                SerializeTemplateName( kParent, "Set Player Target" );
                // player goes through SerializeNumericParameterMinusOne instead of
                // SerializeParameter. Set Wingman Orders and Set Player Object below write their
                // player parameter through SerializeParameter.
                SerializeNumericParameterMinusOne( kParameters, "player", (Parameter)s.Parameters[ "player" ] );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeGroupOrObjectFlag( kParameters, (Parameter)s.Parameters[ "target" ] );
            }
            else if ( s.Template.Name.Equals( "Set Wingman Orders" ) )
            {
                SerializeTemplateName( kParent, "Set Wingman Orders" );
                SerializeParameter( kParameters, "player", (Parameter)s.Parameters[ "player" ] );
                SerializeParameter( kParameters, "orders", (Parameter)s.Parameters[ "orders" ] );
            }
            else if ( s.Template.Name.Equals( "Set Player Object" ) )
            {
                SerializeTemplateName( kParent, "Set Player Object" );
                SerializeParameter( kParameters, "player", (Parameter)s.Parameters[ "player" ] );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "turret", (Parameter)s.Parameters[ "turret" ] );
                SerializeParameter( kParameters, "model", (Parameter)s.Parameters[ "model" ] );
                SerializeParameter( kParameters, "ammo", (Parameter)s.Parameters[ "ammo" ] );
            }
            else if ( s.Template.Name.Equals( "Enable/Disable Airfield" ) )
            {
                SerializeTemplateName( kParent, "Enable/Disable Airfield" );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
                SerializeParameter( kParameters, "airfield", (Parameter)s.Parameters[ "airfield" ] );
                // team is written through SerializeNumericParameterMinusOne, while Change Team
                // earlier writes its team through SerializeParameter.
                SerializeNumericParameterMinusOne( kParameters, "team", (Parameter)s.Parameters[ "team" ] );
            }
            else if ( s.Template.Name.Equals( "Enable/Disable Alternate Hangar Weapons" ) )
            {
                SerializeTemplateName( kParent, "Enable/Disable Alternate Hangar Weapons" );
                SerializeParameter( kParameters, "state", (Parameter)s.Parameters[ "state" ] );
            }
            else if ( s.Template.Name.Equals( "Mission End" ) )
            {
                // Only the template name is written, so the Parameters element created at the
                // start stays empty for this template.
                SerializeTemplateName( kParent, "Mission End" );
            }
            else if ( s.Template.Name.Equals( "Start Sequence" ) )
            {
                SerializeTemplateName( kParent, "Start Sequence" );
                // id is written before priority. End Sequence below writes id alone.
                SerializeParameter( kParameters, "id", (Parameter)s.Parameters[ "id" ] );
                SerializeParameter( kParameters, "priority", (Parameter)s.Parameters[ "priority" ] );
            }
            else if ( s.Template.Name.Equals( "End Sequence" ) )
            {
                SerializeTemplateName( kParent, "End Sequence" );
                SerializeParameter( kParameters, "id", (Parameter)s.Parameters[ "id" ] );
            }
            else if ( s.Template.Name.Equals( "Start/Stop Drops" ) )
            {
                SerializeTemplateName( kParent, "Start/Stop Drops" );
                SerializeParameter( kParameters, "target", (Parameter)s.Parameters[ "target" ] );
                SerializeParameter( kParameters, "group", (Parameter)s.Parameters[ "group" ] );
                SerializeParameter( kParameters, "startstop", (Parameter)s.Parameters[ "startstop" ] );
                SerializeParameter( kParameters, "interval", (Parameter)s.Parameters[ "interval" ] );
            }
            else if( s.Template.Name.Equals( "Modify Custom Properties" ) )
            {
                // The template name is written even if the PropertySet entry is missing or of the
                // wrong type. In that case no target or properties parameters follow.
                SerializeTemplateName( kParent, "Modify Custom Properties" );

                // A null entry is skipped by the check on the next line. An entry of another
                // parameter type throws InvalidCastException at this cast.
                GameSpecificParameter   gsParameter = (GameSpecificParameter)s.Parameters[ "PropertySet" ];
                if ( gsParameter != null && gsParameter.GameSpecificType.Name.Equals( "CustomProperties" ) )
                {
                    CustomPropertiesData    propertyData = (CustomPropertiesData)gsParameter.Data;
                    // The edited object is looked up in IDTable, and the result's ToString becomes
                    // the target value. The lookup must find EditObject, or ToString is called on
                    // whatever the table returns.
                    SerializeParameterString( kParameters, "target", IDTable[ propertyData.EditObject ].ToString() );

                    // A single "properties" parameter holds every change, nested under a
                    // CustomProperties element, rather than one parameter per change.
                    XmlElement  kParam = XmlHelper.AppendElement( kParameters, DataLabel.Parameter );
                    XmlHelper.SafeReplaceValue( kParam, DataLabel.Name, "properties" );

                    XmlElement  kProperties = XmlHelper.SafeCreateElement( kParam, DataLabel.CustomProperties );
                    // Each change gets its own Property node in the order of propertyData.Changes.
                    // IDTable is passed along so the property exporter can use the same table as
                    // the target lookup above.
                    foreach ( PropertyChange change in propertyData.Changes )
                    {
                        XmlElement  kPropNode = XmlHelper.AppendElement( kProperties, DataLabel.Property );
                        CustomPropertyExporter.SerializeCustomProperty( kPropNode, change.PropertyName, change.PropertyValue, IDTable );
                    }

                    // The count is inserted after the loop but placed as the first child, ahead of
                    // the Property nodes. For three changes the element reads Number "3" and then
                    // three Property nodes; with no changes it holds only Number "0".
                    XmlHelper.PrependElementWithText( kProperties, DataLabel.Number, propertyData.Changes.Count.ToString() );
                }
            }
            else
            {
                // Fallback for template names with no branch: the template's own name is written
                // unchanged.
                SerializeTemplateName( kParent, s.Template.Name );

                // Parameters come out in whatever order s.Parameters enumerates its
                // DictionaryEntry items, not in any fixed order. No ObjectGroup flags are added on
                // this path.
                foreach ( DictionaryEntry entry in s.Parameters )
                {
                    // Each key's ToString becomes the parameter name, and each value must be a
                    // Parameter or the cast throws.
                    SerializeParameter( kParameters, entry.Key.ToString(), (Parameter)entry.Value );
                }
            }
        }

        // For an object parameter, appends an "ObjectGroup" parameter whose value is 0 when the
        // referenced item is an object and 1 otherwise.
        public void SerializeGroupOrObjectFlag( XmlNode kParent, Parameter value )
        {
            // Any value that is not an ObjectParameter, including null, appends nothing. The
            // output then has no ObjectGroup entry for that parameter.
            if ( value is Data.ObjectParameter )
            {
                Data.ObjectParameter parameter = (Data.ObjectParameter)value;

                // The flag is appended after the children already present, which is why callers
                // invoke this right after writing the parameter it describes.
                XmlElement kParameter = XmlHelper.AppendElement( kParent, DataLabel.Parameter );
                XmlHelper.SafeReplaceValue( kParameter, DataLabel.Name, "ObjectGroup" );
                // A null Item takes the else path and is written as 1, the same as an item without
                // the IsObject trait.
                if ( parameter.Item != null && parameter.Item.HasTrait( "IsObject" ) )
                {
                    XmlHelper.SafeReplaceValue( kParameter, DataLabel.Value, "0" );
                }
                else
                {
                    XmlHelper.SafeReplaceValue( kParameter, DataLabel.Value, "1" );
                }
            }
        }
    }
}
