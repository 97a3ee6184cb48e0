/*
 * A list of goals that the document saves as goal elements and rebuilds from them. Name lookups
 * scan in order and return the first match. The name indexer also answers the placeholder prompt
 * name with the shared Goal.Empty, which is never stored in the list. Serialize clears the old
 * goal elements, writes one for each goal in list order, and then drops any goal element whose
 * name matches no goal.
 */
using System;
using System.Collections;
using System.Xml;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for GoalCollection.
	/// </summary>
	public class GoalCollection : CollectionBase, ISLEDSerializable
	{
		#region -- acccessors --------------------------
		public Goal this[int index] 
		{
			get { return (Goal)List[index]; }
			set { List[index] = value; }
		}

		public Goal this[string name] 
		{
			get 
			{ 
				// This is checked first so the placeholder prompt resolves even though it is never
				// added. A name that is not found gives null.
				if( name == Goal.Empty.Name )
					return Goal.Empty;

				int iTextureIndex = IndexOfByName( name );
				if( iTextureIndex > -1 )
				{
					return (Goal)List[iTextureIndex]; 
				}

				return null;
			}
			set { List[IndexOfByName( name )] = value; }
		}
		#endregion // acccessors

		#region -- methods -----------------------------

		public int Add( Goal val )
		{
			return List.Add( val );
		}

		public bool Contains( Goal item )
		{
			return List.Contains( item );
		}

		public int IndexOf( Goal item )
		{
			return List.IndexOf( item );
		}

		public int IndexOfByName( string name )
		{
			int iFoundIndex = -1;

			int i = 0;
			foreach( Goal item in List )
			{
				if( item.Name == name )
				{
					iFoundIndex = i;
					break;
				}
				i++;
			}

			return iFoundIndex;
		}

		public void Insert( int index, Goal item )
		{
			List.Insert( index, item );
		}

		public void Remove( Goal item )
		{
			// The Contains check makes removing an absent goal do nothing, because the base list
			// would otherwise throw.
			if( List.Contains( item ) ) List.Remove( item );
		}

		#endregion // methods

		#region -- ISLEDSerializable --

		public string SuggestedName
		{
			get 
			{ 
				return DataLabel.Goals; 
			}
		}

		public void Serialize( XmlNode kParent )
		{
			XmlHelper.SafeRemoveChildren( kParent, "goal" );
			foreach( Goal g in List )
			{
				XmlNode node = XmlHelper.AppendElement( kParent, "goal" );
				g.Serialize( node );
			}

			TrimExtraneousNodes( kParent );
		}

		/// <summary>
		/// Removes any nodes that don't match a stored goal name
		/// </summary>
		private void TrimExtraneousNodes(XmlNode kParent) 
		{
			XmlNodeList nodel = kParent.SelectNodes( "goal" );
			foreach( XmlNode node in nodel )
			{
				string name = XmlHelper.GetTextValue( node, "name" );
				if( IndexOfByName(name)==-1 )
				{
					// unknown goal
					kParent.RemoveChild( node );
				}
			}
		}

		/// <summary>
		/// Goals are appended to whatever the list already holds, one for each goal element in
		/// document order. Nothing is cleared first.
		/// </summary>
		public void Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			XmlNodeList nodel = kParent.SelectNodes( "goal" );
			foreach( XmlNode node in nodel )
			{
				Goal g = new Goal();
				g.Unserialize( node );
				Add( g );
			}
		}

		public void FixupRefs( SLEDDoc doc, ObjectDepot depot )
		{
    	}

		#endregion // ISLEDSerializable
 

	}
}
