/*
 * Describes one argument of a state machine, read from an XML definition, together with a
 * Parameter object chosen from the argument's type string that holds its editable value. AIArgList
 * keeps arguments in order. It writes each one into its own Variable element, and on reading it
 * matches each existing argument to the Variable element whose Name equals the argument's name.
 * Reference fixup passes through each list and each argument to the Parameter.
 */
using System;
using System.Xml;

using GartaRa.Common;

using GartaRa.Common.Utils;
using GartaRa.Common.Collections;

using GartaRa.Tools.SLED.Tesla;
using GartaRa.Tools.SLED.Tesla.AI;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	#region AIArg
	public class AIArg
	{
		private string m_sName;
		private string m_sType;
		private bool m_bRequired;
		private string m_sTargetName;
		private string m_sTargetState;
		private string m_sDescription;

		private Parameter m_Parameter;

		public AIArg()
		{
		}

		public static AIArg CreateInstance( XmlNode node )
		{
			AIArg arg = new AIArg();

			// Each read passes the field's current value as the default, which is null or false on
			// a new object, for when the element is absent. The Parameter is created last because
			// it depends on the Type just read.
			arg.m_sName = XmlHelper.GetTextValue( node, TeslaAILabel.Name, arg.m_sName );
			arg.m_sType = XmlHelper.GetTextValue( node, TeslaAILabel.Type,arg.m_sType );
			arg.m_bRequired  = XmlHelper.GetBoolValue( node, TeslaAILabel.Required, arg.m_bRequired );
			// Target name and state are read from child elements nested under the Targets element.
			arg.m_sTargetName = XmlHelper.GetTextValue( node, TeslaAILabel.Targets + "/" + TeslaAILabel.TargetName, arg.m_sTargetName );
			arg.m_sTargetState  = XmlHelper.GetTextValue( node, TeslaAILabel.Targets + "/" + TeslaAILabel.TargetState, arg.m_sTargetState );
			arg.m_sDescription = XmlHelper.GetTextValue( node, TeslaAILabel.Description, arg.m_sDescription );
			arg.m_Parameter = CreateParameterFromTypeName( arg.m_sType );

			return arg;
		}

		/// <summary>
		/// The copy gets its own Parameter from Clone instead of sharing the source's reference.
		/// src.m_Parameter must not be null.
		/// </summary>
		public static AIArg CreateInstance( AIArg src )
		{
			AIArg arg = new AIArg();

			arg.m_sName			= src.m_sName;
			arg.m_sType			= src.m_sType;
			arg.m_bRequired		= src.m_bRequired;
			arg.m_sTargetState	= src.m_sTargetState;
			arg.m_sDescription	= src.m_sDescription;
			arg.m_Parameter		= src.m_Parameter.Clone();

			return arg;
		}

		/// <summary>
		/// Matching is exact and case-sensitive. Bool and Float both become NumericParameter.
		/// AINode and Waypoint both become an object parameter with the IsWaypoint trait. Any
		/// unrecognised type falls through to a labelled StringParameter.
		/// </summary>
		private static Parameter CreateParameterFromTypeName( string typename )
		{
			if ( typename.Equals( "Bool" ) ) 
			{
				return new NumericParameter();
			}
			
			if ( typename.Equals( "Float" ) ) 
			{
				return new NumericParameter();
			}

			if ( typename.Equals( "Vector" ) ) 
			{
				return new StringParameter("TEMP Vector");
			}

			if ( typename.Equals( "Group" ) )
			{
                ObjectParameter p = new ObjectParameter();
                p.Traits.Add("IsGroup");
                return p;
			}

			if ( typename.Equals( "Object" ) ) 
			{
				ObjectParameter p = new ObjectParameter();
				p.Traits.Add( "IsObject" );
				return p;
			}

			if ( typename.Equals( "State" ) ) 
			{
				return new StringParameter("state");
			}

			if ( typename.Equals( "TargetGroup" ) ) 
			{
				return new TargetGroupParameter();
			}

			if ( typename.Equals( "AINode" ) ) 
			{
				ObjectParameter p = new ObjectParameter();
				p.Traits.Add( "IsWaypoint" );
				return p;
			}

			if ( typename.Equals( "Waypoint" ) ) 
			{
				ObjectParameter p = new ObjectParameter();
				p.Traits.Add( "IsWaypoint" );
				return p;
			}

			if ( typename.Equals( "Airfield" ) ) 
			{
				AirfieldParameter p = new AirfieldParameter();
				return p;
			}

            return new StringParameter("unknown parameter type");
		}

        /// <summary>
        /// Only Bool and Float arguments are handled; other types leave the Parameter unchanged.
        /// Text that float.Parse rejects with FormatException is ignored and the previous value
        /// kept. For example, "1" sets 1.0 and "abc" changes nothing.
        /// </summary>
        public void ExtractParameterValueFromString(string value)
        {
            if (Type.Equals("Bool"))
            {
                NumericParameter cur = (NumericParameter)Parameter;
                try
                {
                    cur.Value = float.Parse(value);
                }
                catch (FormatException)
                {
                }
            }
            else if ( Type.Equals( "Float" ) ) 
            {
                NumericParameter arg = (NumericParameter)Parameter;
                try
                {
                    arg.Value = float.Parse(value);
                }
                catch (FormatException)
                {
                }
            }
        }

		#region Accessors
		public string Name
		{
			get { return m_sName; }
			set { m_sName = value; }
		}

		public string Type
		{
			get { return m_sType; }
			set { m_sType = value; }
		}

		public bool Required
		{
			get { return m_bRequired; }
			set { m_bRequired = value; }
		}

		public string TargetName
		{
			get { return m_sTargetName; }
			set { m_sTargetName = value; }
		}

		public string TargetState
		{
			get { return m_sTargetState; }
			set { m_sTargetState = value; }
		}

		public string Description
		{
			get { return m_sDescription; }
			set { m_sDescription = value; }
		}

		public Parameter Parameter
		{
			get { return m_Parameter; }
			set { m_Parameter = value; }
		}

		#endregion

		public virtual void Serialize( XmlNode kParent, IDTable idTable )
		{
			XmlHelper.SafeReplaceValue( kParent, TeslaAILabel.Name, Name );
			XmlHelper.SafeReplaceValue( kParent, TeslaAILabel.Type, Type );
			XmlHelper.SafeReplaceValue( kParent, TeslaAILabel.TargetState, TargetState );
            // With an ID table, the exporter writes the value. Without one, the Parameter writes
            // itself.
            if (idTable != null)
            {
                ParameterValueExporter.SerializeParameter(kParent, Parameter, idTable);
            }
            else
            {
                Parameter.Serialize(kParent);
            }
		}

		/// <summary>
		/// Only the Parameter's value is read back. Name, Type and the other fields keep what this
		/// instance already holds.
		/// </summary>
		public virtual void Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			Parameter.Unserialize( kParent, depot );
		}

		public virtual void FixupRefs( SLEDDoc doc, ObjectDepot depot )
		{
			Parameter.FixupRefs( doc, depot );
		}

	}	// class AIArg
	#endregion	// AIArg

	#region AIArgList
	public class AIArgList : System.Collections.CollectionBase 
	{
		public AIArg this[int index] 
		{
			get { return (AIArg) List[index]; }
			set { List[index] = value; }
		}

		public AIArg this[string name] 
		{
			get 
			{
				foreach ( AIArg cur in List )
				{
					if ( cur.Name.Equals( name ) )
					{
						return cur;
					}
				}
				return null;
			}
		}

		public int Add( AIArg val ) 
		{
			return List.Add( val );
		}

		public bool Contains( AIArg item ) 
		{
			return List.Contains( item );
		}

		public virtual void Serialize( XmlNode kParent, IDTable idTable )
		{
			foreach ( AIArg arg in List )
			{
				 // Each argument gets a new Variable element, appended in list order.
				 XmlNode n = XmlHelper.AppendElement( kParent, DataLabel.Variable );
				arg.Serialize( n, idTable );
			}
		}

		/// <summary>
		/// The list must already hold the arguments, for example from the definition, before this
		/// runs. Each is matched by an XPath on its Name, and Variable elements with no matching
		/// argument are ignored.
		/// </summary>
		public virtual void Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			foreach ( AIArg arg in List )
			{
				XmlNode n = XmlHelper.SafeSelectElement( kParent, DataLabel.Variable + "[" + TeslaAILabel.Name + "='" + arg.Name + "']" );
				arg.Unserialize( n, depot );
			}
		}

		public virtual void FixupRefs( SLEDDoc doc, ObjectDepot depot )
		{
			foreach ( AIArg arg in List )
			{
				arg.FixupRefs( doc, depot );
			}
		}

	}	// class AIArgList
	#endregion	// AIArgList
}
