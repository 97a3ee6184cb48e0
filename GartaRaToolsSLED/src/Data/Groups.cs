using System;
using System.Collections;
using System.Xml;

using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for Groups.
	/// </summary>

	#region -------- event handler delegates -------------


	public class TraitHolderNameEventArgs : EventArgs
	{
		public ITraitHolder TraitHolder;
		public string OldName;

		public TraitHolderNameEventArgs( ITraitHolder th, string oldname )
		{
			TraitHolder = th;
			OldName = oldname;
		}
	}



	#endregion

	public class GroupManager : ITraitHolderProvider, IEnumerable, ISLEDSerializable
	{

		#region -------- properties/data ---------------------

		public event TraitHolderEventHandler AddingTraitHolder;
		public event TraitHolderEventHandler RemovingTraitHolder;
		public event TraitHolderNameEventHandler TraitHolderNameChanged;


		private ArrayList List = new ArrayList();


		private	NameChangeEventHandler	NameChangedHandler=null;


		public GroupManager()
		{
			NameChangedHandler = new NameChangeEventHandler( Object_NameChanged );
		}

		#endregion
		
		#region -------- methods ----------------------------

		/// <summary>
		/// Creates and adds a new group to the group list; also fires a new add-group event
		/// </summary>
		public TraitHolderGroup CreateNewGroup()
		{
			return CreateNewGroup( "Group" );
		}

		public TraitHolderGroup CreateNewGroup( string name )
		{
			string sNewName = GetUniqueGroupName( name );

			TraitHolderGroup newGroup = new TraitHolderGroup();
			newGroup.Name = sNewName;
			AddGroup( newGroup );
			return newGroup;
		}

		public AIGroup CreateNewAIGroup()
		{
			return CreateNewAIGroup( "AIGroup" );
		}

		public AIGroup CreateNewAIGroup( string name )
		{
			string sNewName = GetUniqueGroupName( name );

			AIGroup newGroup = new AIGroup();
			newGroup.Name = sNewName;
			AddGroup( newGroup );
			return newGroup;
		}

		public TraitHolderGroup CreateNewPriorityGroup()
		{
			return CreateNewPriorityGroup( "PriorityGroup" );
		}

		public TraitHolderGroup CreateNewPriorityGroup( string name )
		{
			string sNewName = GetUniqueGroupName( name );

			TraitHolderGroup newGroup = new PriorityGroup();
			newGroup.Name = sNewName;
			newGroup.Priority = 1;
			AddGroup( newGroup );
			return newGroup;
		}
		
		/// <summary>
		/// Relays a group's rename to listeners, with the old name so they can re-key their
		/// references.
		/// </summary>
		private void Object_NameChanged( object sender, NameChangeEventArgs e )
		{
			//	The new name may not be unique anymore

			if (TraitHolderNameChanged != null)
			{
				TraitHolderNameEventArgs evt = new TraitHolderNameEventArgs((ITraitHolder)sender, e.OldName);
				TraitHolderNameChanged(this, evt);
			}
		}

		/// <summary>
		/// Adds an existing group to the group list; also fires new add-group event
		/// </summary>
		protected void AddGroup( TraitHolderGroup group )
		{
			// Adding the same group twice does nothing: no second handler, no second event.
			if( !List.Contains( group ) )
			{
				List.Add( group );
				group.NameChanged += NameChangedHandler;  // I'm listening to you!

				if( AddingTraitHolder != null )
				{
					TraitHolderEventArgs evt = new TraitHolderEventArgs();
					evt.TraitHolders.Add( group );
					AddingTraitHolder( this, evt );
				}
			}
		}

		public void RemoveGroup( TraitHolderGroup group )
		{
			if( List.Contains( group ) )
			{
				List.Remove( group );
				// Unhooked here so a removed group no longer raises rename events through this
				// manager.
				group.NameChanged -= NameChangedHandler;  // stop listening

				if( RemovingTraitHolder != null )
				{
					TraitHolderEventArgs evt = new TraitHolderEventArgs();
					evt.TraitHolders.Add( group );
					RemovingTraitHolder( this, evt );
				}
			}
		}

		public void RemoveGroup( string name )
		{
			// An unknown name gives null, which List.Contains rejects, so nothing happens.
			RemoveGroup( this[name] );
		}

		public void RemoveReferencesTo( ITraitHolder th )
		{
			foreach( TraitHolderGroup g in List )
			{
				g.RemoveReferencesTo( th );
			}
		}

		public void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
			foreach( TraitHolderGroup g in List )
			{
				g.ReplaceReferencesTo( primary, newcomer );
			}
		}


		/// <summary>
		/// Retrieves a TraitHolderGroup reference from name
		/// </summary>
		public TraitHolderGroup this[ string name ]
		{
			get  
			{
				foreach( TraitHolderGroup th in List )
				{
					if( th.Name.Equals( name ) )
						return th;
				}	
				return null;
			}
		}

		/// <summary>
		/// Without an active document the root is returned as it is, so names can repeat.
		/// </summary>
		private string GetUniqueGroupName( string root )
		{
			if (MainForm.ActiveSLEDDoc != null)
			{
				return MainForm.ActiveSLEDDoc.GetUniqueName(root);
			}
			return root;
		}

		public ITraitHolder GetTraitHolderByName( string Name )
		{
			return this[Name];
		}

		public IEnumerator GetEnumerator()
		{
			return List.GetEnumerator();
		}

		#endregion

		#region -- ISLEDSerializable --

		public string SuggestedName
		{
			get { return DataLabel.Groups; }
		}

		public void Serialize( System.Xml.XmlNode kParent )
		{
			foreach( TraitHolderGroup g in List )
			{
				XmlNode	kNode;

				if( g is AIGroup )
				{
					// The path selects the child with this name, so an existing element is reused
					// and overwritten instead of duplicated.
					kNode = XmlHelper.SafeCreateElement( kParent, DataLabel.AIGroup + "[" + DataLabel.Name + "=" + XmlHelper.XPathLiteral( g.Name ) + "]");
				}
				else
				{
					kNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Group + "[" + DataLabel.Name + "=" + XmlHelper.XPathLiteral( g.Name ) + "]");
				}
				g.Serialize( kNode );
			}

			// Removes elements for deleted groups and any element stored under the wrong tag for
			// its type.
			TrimExtraneousNodes( kParent );
		}

		/// <summary>
		/// Removes any nodes that don't match a stored group name
		/// </summary>
		private void TrimExtraneousNodes(XmlNode kParent) 
		{
			XmlNodeList	kNodeList;
			string		sName;

			kNodeList = kParent.SelectNodes( DataLabel.Group );
			foreach( XmlNode node in kNodeList )
			{
				sName = XmlHelper.GetTextValue( node, DataLabel.Name );
				// An element whose name now belongs to an AIGroup is dropped; the AIGroup element
				// written above holds its data.
				if (this[sName] == null || this[sName] is AIGroup)
				{
					// Unknown group, or actually a merge/replace/remove AIGroup stored incorrectly
					kParent.RemoveChild( node );
				}
			}

			kNodeList = kParent.SelectNodes( DataLabel.AIGroup );
			foreach ( XmlNode node in kNodeList )
			{
				sName = XmlHelper.GetTextValue( node, DataLabel.Name );
				if ( this[sName] == null || !(this[sName] is AIGroup) )
				{
					// Unknown AIGroup, or actually a regular Group stored incorrectly
					kParent.RemoveChild( node );
				}
			}
		}

		/// <summary>
		/// Each group is created with a default unique name and then unserialized, which presumably
		/// replaces the name. Add events fire before the data is loaded.
		/// </summary>
		public void Unserialize( System.Xml.XmlNode kParent, ObjectDepot depot )
		{
			XmlNodeList	kNodeList;
			
			kNodeList = kParent.SelectNodes( DataLabel.Group );
			foreach( XmlNode node in kNodeList )
			{
				// Goes through AddGroup, so AddingTraitHolder fires for every loaded group. A priority
				// group is told apart by the flag that only it writes.
				TraitHolderGroup g = (node.SelectSingleNode( DataLabel.IsPriorityGroupActive ) != null) ? CreateNewPriorityGroup() : CreateNewGroup();
				g.Unserialize( node, depot );
			}

			kNodeList = kParent.SelectNodes( DataLabel.AIGroup );
			foreach ( XmlNode node in kNodeList )
			{
				AIGroup g = CreateNewAIGroup();
				g.Unserialize( node, depot );
			}
		}

		/// <summary>
		/// References are resolved after everything has loaded, since groups can point at objects
		/// read later.
		/// </summary>
		public void FixupRefs( SLEDDoc doc, ObjectDepot depot )
		{
			foreach( TraitHolderGroup g in List )
			{
				g.FixupRefs( doc, depot );
			}
		}
		#endregion

		public int Count { get { return List.Count; } }
	}
}
