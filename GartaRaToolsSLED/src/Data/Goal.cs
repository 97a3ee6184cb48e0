/*
 * A mission goal holds a name, a type, a state text and a team bit mask, and is written to and
 * read from child values of an XML node. GoalTypes is a fixed set of shared instances, so the
 * stored type text is mapped back to one of them on load. Empty is a shared placeholder goal whose
 * name also serves as the prompt text for adding a goal.
 */
using System.Xml;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class Goal
	{
		public static Goal	Empty;

		static Goal()
		{
			Empty = new Goal();
			Empty.m_sName = "(click here to add a new goal)";
			Empty.m_iTeamBits = 0x0;
		}

		private string m_sName;

		public string Name
		{
			get { return m_sName; }
			set 
			{
				// Empty strings are ignored, so the goal keeps its old name. Unserialize writes
				// the field directly and skips this check.
				if( value.Length>0 ) m_sName = value;
			}
		}


		private GoalTypes m_GoalType;

		public GoalTypes GoalType
		{
			get { return m_GoalType; }
			set { m_GoalType = value; }
		}


		private string m_sGoalState = "Hidden";
		public string GoalState
		{
			get { return m_sGoalState; }
			set { m_sGoalState = value; }
		}

		private int m_iTeamBits = 0x1;//default to the player's team

		public int TeamBits
		{
			get { return m_iTeamBits; }
			set { m_iTeamBits = value; }
		}

		public Goal()
		{
			m_sName = "unnamed";
			m_GoalType = GoalTypes.Primary;
		}

		// Summary:
		//		Just returns the name of the goal
		public override string ToString()
		{
			return m_sName;
		}


		// Summary:
		//		A class-local, non-coomittal enumeration of goal types.
		//		Used the class for de/serializing
		public class GoalTypes
		{
			public static GoalTypes	Primary = new GoalTypes("Primary");
			public static GoalTypes	Secondary = new GoalTypes("Secondary");
			public static GoalTypes	Bonus = new GoalTypes("Bonus");

			private readonly string m_sName;

			public GoalTypes( string name )
			{ 
				m_sName = name;
			}

			public string Name { get { return m_sName; } } 

			public override string ToString()
			{
				return m_sName;
			}

			/// <summary>
			/// Returns one of the three shared instances when the text equals its name exactly,
			/// case included, and null otherwise.
			/// </summary>
			public static GoalTypes GetByName( string name )
			{
				if( name == Primary.Name )
					return Primary;
				else if( name == Secondary.Name )
					return Secondary;
				else if( name == Bonus.Name )
					return Bonus;

				return null;
			}

		}

		public void Serialize( XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, "name", m_sName );
			XmlHelper.SafeReplaceValue( kParent, "goaltype", m_GoalType.ToString() );
			XmlHelper.SafeReplaceValue( kParent, "goalstate", m_sGoalState );
			XmlHelper.SafeReplaceValue( kParent, "teambits", m_iTeamBits );
		}

		public void Unserialize( XmlNode kParent )
		{
			m_sName = XmlHelper.GetTextValue( kParent, "name" );
			string _s = XmlHelper.GetTextValue( kParent, "goaltype" );
			// GetByName returns null for an unknown or missing type; the current type is kept
			// then.
			m_GoalType = GoalTypes.GetByName(_s) ?? m_GoalType;
			// The current values are passed as the defaults for these reads, so a fresh Goal
			// offers "Hidden" and 0x1.
			m_sGoalState = XmlHelper.GetTextValue( kParent, "goalstate", m_sGoalState );
			m_iTeamBits = XmlHelper.GetIntValue( kParent, "teambits", m_iTeamBits );
		}

	}
}
