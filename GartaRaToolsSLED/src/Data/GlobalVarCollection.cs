/*
 * Holds a fixed run of global variables, one slot for each count the game schema reports, first
 * named global0, global1 and so on with the value "unused". Save writes the slots in order as
 * variable elements under a globals root. Load reads them back by position into the slots that
 * already exist, so the constructor must have built the list before Unserialize runs.
 */
using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for GobalVarCollection.
	/// </summary>
	public class GlobalVarCollection : CollectionBase
	{
		#region -- xml tags --
		private static string m_sListName	= "globals";
		private static string m_sVarTag		= "variable";
		#endregion

		#region Collection stuff ------------------------
		public GlobalVarCollection()
		{
			for( int i = 0; i < App.GameSchema.NumGlobalVariables; i++ )
			{
				List.Add( new Variable( "global" + i.ToString(), "unused" ) );
			}
		}

		public Variable this[ int index ]  
		{
			get { return( (Variable) List[index] ); }
			set { 
				List[index] = value; 
			}
		}

		public int IndexOf( Variable item )
		{
			return List.IndexOf( item );
		}

		/// <summary>
		/// Scans the list in order and returns the index of the first variable with that name, or
		/// -1 when there is none.
		/// </summary>
		public int IndexOfByName( string name )
		{
			int iFoundIndex = -1;

			int i = 0;
			foreach( Variable var in List )
			{
				if( var.Name == name )
				{
					iFoundIndex = i;
					break;
				}
				i++;
			}

			return iFoundIndex;
		}
		#endregion


		public void Save()
		{
			Save( App.TeslaDir + App.GlobalVariablesFilename );
		}

		public void Save( string filename )
		{
			XmlDocument doc = new XmlDocument();
			XmlNode parent = doc.CreateElement( m_sListName );
			doc.AppendChild( parent );

			Serialize( parent );

			doc.Save( filename );
		}

		public void Load()
		{
			Load( App.TeslaDir + App.GlobalVariablesFilename );
		}

		public void Load( string filename )
		{
			XmlDocument doc = new XmlDocument();
			doc.Load( filename );

			Unserialize( doc[m_sListName] );
		}

		#region -- xml serialization --

		public void Serialize( XmlNode parent )
		{
			foreach( Variable v in List )
			{
				XmlNode node = parent.OwnerDocument.CreateElement( m_sVarTag );
				parent.AppendChild( node );
				v.Serialize( node );
			}
		}

		public void Unserialize( XmlNode parent )
		{
			// Nodes fill slots by position, not by name. Fewer nodes than slots leave the later
			// slots as they were, and the count never changes.
			XmlNodeList list = parent.SelectNodes( m_sVarTag );
			for( int i = 0; i < list.Count; i++ )
			{
				Variable _vd = (Variable)List[i];
				_vd.Unserialize( list[i] );
			}
		}

		#endregion
	}
}
