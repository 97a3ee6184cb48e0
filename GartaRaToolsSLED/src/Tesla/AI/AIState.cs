/*
 * Represents a named AI state and its variables, parsed from XML. Renaming raises NameChanged with
 * the old name. AIStateCollection finds states by exact name, returning the first match or null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using GartaRa.Common;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	#region AIState
	public class AIState : INameable
	{
		private string m_sName;

		private AIVariableCollection m_VariableList = new AIVariableCollection();

		#region INameable interface
		private NameChangeEventHandler cv;

		public string Name
		{
			get { return m_sName; }
			// The event fires on every assignment, even when the value is unchanged. Its arguments
			// carry the previous name.
			set 
			{
				string oldName = m_sName;
				m_sName = value;
				if ( cv != null ) 
				{
					NameChangeEventArgs ev = new NameChangeEventArgs( this, oldName );
					cv( this, ev );
				}	// if
			}	// set Name
		}	// Name

		public event NameChangeEventHandler NameChanged
		{
			// Synchronized on an instance accessor locks the instance, so concurrent add and
			// remove calls cannot lose a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				cv += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				cv -= value;
			}
		}	// event NameChanged
		#endregion


		public AIState()
		{
		}

		public static AIState CreateInstance( XmlNode kParent )
		{
			AIState s = new AIState();

			// No handler can be attached yet, so this assignment raises no event.
			s.Name = XmlHelper.GetTextValue( kParent, TeslaAILabel.Name );

			// Parse Variables
			XmlNodeList variables = kParent.SelectNodes( TeslaAILabel.VariableList + "/" + TeslaAILabel.Variable );
			foreach ( XmlNode cur in variables )
			{
				s.VariableList.Add( AIVariable.CreateInstance( cur ) );
			}

			return s;
		}

		public AIVariableCollection VariableList
		{
			get { return m_VariableList; }
		}

	}	// class AIState
	#endregion	// AIState

	#region AIStateCollection
	public class AIStateCollection : System.Collections.CollectionBase 
	{
		public AIState this[int index] 
		{
			get { return (AIState) List[index]; }
			set { List[index] = value; }
		}

		public AIState this[string name] 
		{
			get { return GetByName( name ); }
		}
		
		public AIState GetByName( string name )
		{
			foreach ( AIState current in List )
			{
				if ( current.Name.Equals( name ) )
				{
					return current;
				}
			}
			return null;
		}

		public void Add( AIState value ) 
		{
			List.Add( value );
		}

		public void Remove( AIState value ) 
		{
			List.Remove( value );
		}

	}	// class AIStateCollection
	#endregion	// AIStateCollection
}
