using System;
using System.Collections;
using System.Xml;
using GartaRa.Common.Controls;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data {
	/// <summary>
	/// The list holds only TargetGroupEntry items, which Add enforces; the insert and remove hooks
	/// cast to that type.
	/// </summary>
	public class TargetGroup : CollectionBase, ITraitHolderGroup, IPrioritable {
		#region Private Data Members, Constuctor
		private string m_sName = "unnamed";
		private int m_iPriority = 0;
		private NameChangeEventHandler NameChangedHandler = null;
		private TargetGroupEntryEventHandler PropertyChangedHandler = null;
		public TargetGroup() : base() {
			NameChangedHandler = new NameChangeEventHandler( Object_NameChanged );
			PropertyChangedHandler = new TargetGroupEntryEventHandler( Object_PropertyChanged );
		}

		#endregion

		#region Events

		public event TraitHolderEventHandler AddingTraitHolder;
		public event TraitHolderEventHandler RemovingTraitHolder;
		public event TraitHolderNameEventHandler TraitHolderNameChanged;
		public event NameChangeEventHandler NameChanged;
		public event TargetGroupEntryEventHandler TargetGroupEntryPropertiesChanged;

		#endregion

		#region public functions and properties
		[EditProperty]
		public string Name {
			get {
				return m_sName;
			}
			// Raised even when the name is unchanged; the old name goes with the event so
			// listeners can remap saved data.
			set {
				string oldName = m_sName;
				m_sName = value;
				if (NameChanged != null) {
					NameChanged(this, new NameChangeEventArgs(this, oldName));
				}
			}
		}

		[EditProperty]
		public int Priority {
			get {
				return m_iPriority;
			}
			set {
				// Values outside 0 to 100 are ignored without notice and the old priority is kept.
				if (value >= 0 && value <= 100) {
					m_iPriority = value;
				}
			}
		}

		#region ITraitHolder Methods
		public System.Collections.IEnumerable GetTraits() {
			ArrayList foo = new ArrayList();
			foo.Add("IsTargetGroup");
			return foo;
		}

		public bool HasTrait( string TraitName ) {
			if (TraitName == "IsTargetGroup") {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the first entry with that name, or null; the match is by exact string and reads
		/// the entry's own Name.
		/// </summary>
		public ITraitHolder GetTraitHolderByName( string Name ) {
			foreach (ITraitHolder object1 in List) {
				if (object1.Name == Name) {
					return object1;
				}
			}
			return null;
		}

		#endregion

		#region ITraitHolderGroup Members
		public ITraitHolder this[ int index ] {
			get {
				return( ITraitHolder )List[ index ];
			}
			set {
				List[ index ] = value;
			}
		}

		public ITraitHolder this[ string name ] {
			get {
				return GetTraitHolderByName( name );
			}
		}

		public int Add( ITraitHolder val ) {
			if( val is TargetGroupEntry ) {
				return List.Add( val );
			} else {
				throw new System.ArgumentException( "Only TargetGroupEntries can be added to a TargetGroup!", "val" );
			}
		}

		public bool Contains( ITraitHolder item ) {
			return List.Contains( item );
		}

		/// <summary>
		/// Compares each entry's wrapped object by reference, not the entry itself.
		/// </summary>
		public bool ContainsTraitHolderPortion( ITraitHolder th ) {
			foreach( TargetGroupEntry entry in List ) {
				if( entry.TraitHolder == th ) {
					return true;
				}
			}
			return false;
		}

		public void Remove( ITraitHolder val ) {
			List.Remove( val );
		}

		/// <summary>
		/// Removes only the first matching entry; any later duplicates stay in the list.
		/// </summary>
		public void RemoveByTraitHolderPortion( ITraitHolder th ) {
			TargetGroupEntry entryToRemove = null;
			foreach( TargetGroupEntry entry in List ) {
				if( entry.TraitHolder == th ) {
					entryToRemove = entry;
					break;
				}
			}
			if( entryToRemove != null ) {
				Remove( entryToRemove );
			}
		}

		public void RemoveReferencesTo( ITraitHolder th ) {
			if( ContainsTraitHolderPortion( th ) ) {
				RemoveByTraitHolderPortion( th );
			}
		}

		/// <summary>
		/// The replacement goes to the end of the list with a new value of 0, so order and the old
		/// entry's values are lost.
		/// </summary>
		public void ReplaceReferencesTo( ITraitHolder primary, ITraitHolder newcomer ) {
			if( ContainsTraitHolderPortion( primary ) ) {
				RemoveByTraitHolderPortion( primary );
				Add( new TargetGroupEntry( newcomer, 0 ) );
			}
		}

		public virtual bool CanAccept( ITraitHolder th ) {
			return true;
		}

		#endregion
		#endregion

		#region Private functions
		private void Object_NameChanged( object sender, NameChangeEventArgs e ) {
			// This is a pass-through because we have to handle the change because a base
			// needs to know about the change - we save the change so we can remap the xml
			// accordingly
			if( TraitHolderNameChanged != null ) {
				TraitHolderNameEventArgs ev = new TraitHolderNameEventArgs( ( ITraitHolder )sender, e.OldName );
				TraitHolderNameChanged( this, ev );
			}
		}

		void Object_PropertyChanged( object sender, TargetGroupEntryEventArgs e ) {
			// Just a relay....
			if (TargetGroupEntryPropertiesChanged != null) {
				TargetGroupEntryPropertiesChanged(this, e);
			}
		}
		#endregion

		#region Overridden Methods
		/// <summary>
		/// Each entry is hooked for rename and property events here and unhooked on removal, so
		/// entries that leave the list no longer notify this group.
		/// </summary>
		protected override void OnInsertComplete( int index, object value ) {
			( ( ITraitHolder )value ).NameChanged += NameChangedHandler;
			( ( TargetGroupEntry )value ).PropertiesChanged += PropertyChangedHandler;
			if( AddingTraitHolder != null ) {
				TraitHolderEventArgs e = new TraitHolderEventArgs();
				e.TraitHolders.Add( ( ITraitHolder )value );
				AddingTraitHolder( this, e );
			}
		}

		protected override void OnRemoveComplete( int index, object value ) {
			( ( ITraitHolder )value ).NameChanged -= NameChangedHandler;
			( ( TargetGroupEntry )value ).PropertiesChanged -= PropertyChangedHandler;
			if( RemovingTraitHolder != null ) {
				TraitHolderEventArgs e = new TraitHolderEventArgs();
				e.TraitHolders.Add( ( ITraitHolder )value );
				RemovingTraitHolder( this, e );
			}
		}

		public override string ToString() {
			return Name;
		}
		#endregion

		#region Serialization Methods
		public void Serialize(System.Xml.XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, Name);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Priority, Priority);
			
			XmlNode membersElement = XmlHelper.SafeCreateElement(kParent, DataLabel.Members);
			SerializeMembers(membersElement);
		}
		
		private void SerializeMembers(XmlNode kParent)
		{
			foreach (TargetGroupEntry entry in List)
			{
				// Entries are found by name through an XPath predicate, with the name quoted as
				// an XPath literal.
				XmlElement entryElement = XmlHelper.SafeCreateElement(kParent, 
						DataLabel.TargetGroupEntry + "[" + DataLabel.Name + "=" + XmlHelper.XPathLiteral(entry.Name) + "]"); 
				entry.Serialize(entryElement);
			}
			// update based on sled 1.1 style data - 
			// i.e. remove stray members that are no longer "members"
			TrimExtraneousNodes(kParent);
		}

		/// <summary>
		/// Trim any extraneous nodes that are targetGroupEntries, but not there anymore..
		/// Need to do this once we've switched to retaining the xml node we're supposed
		/// to be serializing to, instead of creating a new one every time we serialize.
		/// </summary>
		/// <param name="kParent"></param>
		private void TrimExtraneousNodes(XmlNode kParent) {
			// needed to allow us to modify list without screwing up looping....
			XmlNodeList groupEntryNodes = kParent.SelectNodes(DataLabel.TargetGroupEntry);
			// SelectNodes returns a snapshot list, so removing children inside this loop does not
			// skip entries.
			foreach( XmlNode groupEntryNode in groupEntryNodes ) {
				// only need one item to qualify!
				string name = XmlHelper.GetTextValue( groupEntryNode, DataLabel.Name );
				// A saved entry is kept only if an entry with that name is still in the group.
				if( name==null || this[ name ] == null ) {
					kParent.RemoveChild( groupEntryNode );
				}
			}
		}

		/// <summary>
		/// For some reason, using ourselves to get at the nodes isn't working... this
		/// seems to work though...
		/// </summary>
		/// <param name="kParent"></param>
		/// <param name="depot"></param>
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			Name = XmlHelper.GetTextValue(kParent, DataLabel.Name);
			// An old file with no priority element loads with priority 0 rather than failing.
			try {
				XmlHelper.SafeSelectElement( kParent, DataLabel.Priority );
				Priority = XmlHelper.GetIntValue( kParent, DataLabel.Priority );
			} catch( ElementNotFoundException ) {
				Priority = 0;
			}

			// A missing members element is not caught here, unlike the priority element.
			XmlElement membersElement = XmlHelper.SafeSelectElement(kParent, DataLabel.Members);
			XmlNodeList entryNodes = membersElement.SelectNodes(DataLabel.TargetGroupEntry);
			foreach (XmlNode entryElement in entryNodes)
			{
				TargetGroupEntry entry = new TargetGroupEntry();
				entry.Unserialize(entryElement, depot);
				// Add runs the insert hook, so every loaded entry is hooked for events and
				// announced to listeners.
				Add(entry);
			}
		}

		/// <summary>
		/// Resolve all xml ids to references - ids are faster to use in the dialog, but the data
		/// references are better in the rest of the architecture
		/// </summary>
		public void FixupRefs( SLEDDoc doc, ObjectDepot depot ) {
			foreach (TargetGroupEntry entry in List) {
				entry.FixupRefs(doc, depot);
			}
		}
		#endregion
	}
}
