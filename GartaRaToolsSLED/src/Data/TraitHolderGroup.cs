/*
 * A named, prioritised collection of trait holders that is itself a trait holder, so groups can
 * nest. Its traits are its own custom traits joined with those of its members. Inserts reject
 * non-holders, the group itself, a group already present at any depth and a group that would close
 * a cycle. Member renames are re-raised, and adds and removes are reported through events. Members
 * are saved by name; Unserialize parks the names in the object depot and FixupRefs adds the
 * matching holders.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using GartaRa.Tools.SLED.Data;
using GartaRa.Common;
using GartaRa.Common.Controls;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for TraitHolderGroup.
	/// </summary>
	public class TraitHolderGroup : System.Collections.CollectionBase, ITraitHolderGroup, ISLEDSerializable
	{
		public event TraitHolderEventHandler AddingTraitHolder;
		public event TraitHolderEventHandler RemovingTraitHolder;
		public event TraitHolderNameEventHandler TraitHolderNameChanged;

		private string m_sName;
		public event NameChangeEventHandler NameChanged;

		/// <summary>
		/// Kept between 0 and 100 by the Priority setter.
		/// </summary>
		private int m_iPriority = 0;

		/// <summary>
		/// Traits of the group itself rather than of its members, such as the group trait added in
		/// the constructor.
		/// </summary>
		private StringCollection m_CustomTraits = new StringCollection();

		/// <summary>
		/// Called when the name changes on a contained trait holder
		/// </summary>
		private NameChangeEventHandler NameChangedHandler = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public TraitHolderGroup()
		{
			// Create handler to hook up to child objects
			NameChangedHandler = new NameChangeEventHandler(this.Object_NameChanged);

			// Setup the trait for being a group
			this.AddCustomTrait(ObjectTrait.IsGroup);
		}

		#region Collection
		public ITraitHolder this[int index]
		{
			get
			{
				return( (ITraitHolder)List[index] );
			}
			set
			{
				List[index] = value;
			}
		}
		
		public int Add(ITraitHolder val)
		{
			return( List.Add(val) );
		}

		public bool Contains(ITraitHolder item)
		{
			return List.Contains(item);
		}

		public int IndexOf(ITraitHolder item)
		{
			return( List.IndexOf(item) );
		}
		
		public void Insert(int index, ITraitHolder item)
		{
			List.Insert(index, item);
		}

		public void Remove(ITraitHolder item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Only a direct member is removed; nested groups are not searched.
		/// </summary>
		public void RemoveReferencesTo(ITraitHolder th)
		{
			if (Contains(th) == true)
			{
				Remove(th);
			}
		}

		/// <summary>
		/// The newcomer is appended at the end, so the replaced member's position is not kept; both
		/// steps raise their events.
		/// </summary>
		public void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
			if (Contains(primary) == true)
			{
				Remove(primary);
				Add(newcomer);
			}
		}
		#endregion

		#region ITraitHolder Members

		[EditProperty()]
		public string Name
		{
			get
			{
				return m_sName;
			}
			set
			{
				// The old name is captured so NameChanged can carry it; the event fires even when
				// the name is unchanged.
				string old = m_sName;
				m_sName = value;

				if (NameChanged != null)
				{
					NameChanged(this, new NameChangeEventArgs(this, old));
				}
			}
		}

		[EditProperty]
		public int Priority
		{
			get
			{
				return m_iPriority;
			}
			set
			{
				// Values outside 0 to 100 are ignored, and the old priority stays.
				if ((value >= 0) && (value <= 100))
				{
					m_iPriority = value;
				}
			}
		}

		public override string ToString()
		{
			return m_sName;
		}

		/// <summary>
		/// Custom traits come first, then each member's traits in member order, skipping IsObject
		/// and duplicates. Nested groups add their own joined traits through GetTraits.
		/// </summary>
		public IEnumerable GetTraits()
		{
			ArrayList joined = new ArrayList();

			foreach (string traitName in m_CustomTraits)
			{
				joined.Add(traitName);
			}

			foreach (ITraitHolder th in this)
			{
				foreach (string traitName in th.GetTraits())
				{
					if ((traitName != ObjectTrait.IsObject) &&
						(joined.Contains(traitName) == false))
					{
						joined.Add(traitName);
					}
				}
			}
			return( joined );
		}
		
		public bool HasTrait(string TraitName)
		{
			// A group never reports itself as a plain object, even when a member is one.
			if (TraitName == ObjectTrait.IsObject)
			{
				return false;
			}
			if (m_CustomTraits.Contains(TraitName) == true)
			{
				return true;
			}

			// Any member carrying the trait is enough.
			foreach (ITraitHolder holder in this)
			{
				foreach (string curTraitName in holder.GetTraits())
				{
					if (curTraitName == TraitName)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Searches direct members only and returns the first holder with that name, or null.
		/// </summary>
		public ITraitHolder GetTraitHolderByName(string Name)
		{
			foreach (ITraitHolder holder in this)
			{
				if (holder.Name == Name)
				{
					return holder;
				}
			}
			return null;
		}

		protected void AddCustomTrait(string TraitName)
		{
			// Skips the trait when the group already reports it, whether as a custom trait or
			// through a member.
			if (HasTrait(TraitName) == false)
			{
				m_CustomTraits.Add(TraitName);
			}
		}
		#endregion

		#region Check Out Modification
		/// <summary>
		/// Accepts any holder; AIGroup overrides this to narrow what it takes.
		/// </summary>
		public virtual bool CanAccept(ITraitHolder th)
		{
			return true;
		}
		#endregion

		#region Collection Checks
		/// <summary>
		/// Runs before the item enters the list, so a thrown exception leaves the group unchanged.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			ValidateInsertObject(value);
		}

		protected override void OnSet(int index, object oldValue, object newValue)
		{
			ValidateInsertObject(newValue);
		}

		private void ValidateInsertObject(object value)
		{
			if ((value is ITraitHolder) == false)
			{
				throw new ArgumentException("TraitHolderGroup's can only contain TraitHolders", "value");
			}

			if (value == this)
			{
				throw new ArgumentException("Can't add self to a TraitHolder", "value");
			}

			// Both directions are checked. Adding A to B throws if A is already nested in B, or if
			// B is already nested in A.
			if (value is TraitHolderGroup)
			{
				TraitHolderGroup newGroup = (TraitHolderGroup) value;
				if (ContainsGroup(newGroup) == true)
				{
					throw new ArgumentException("Cannot add the same group twice", "value");
				}

				if (newGroup.ContainsGroup(this) == true)
				{
					throw new ArgumentException("Can't add in such a way that it would cause circular groups", "value");
				}
			}
		}

		/// <summary>
		/// Used to look for a reference to this group in the given group
		/// </summary>
		/// <param name="item">The group to search within</param>
		/// <returns>true if there is an internal reference to this group</returns>
		public bool ContainsGroup(TraitHolderGroup item)
		{
			// Depth-first search through nested groups; the insert checks keep groups free of
			// cycles, so the recursion ends.
			foreach (ITraitHolder itr in this)
			{
				if (itr is TraitHolderGroup)
				{
					TraitHolderGroup group = (TraitHolderGroup) itr;

					if (group == item)
					{
						return true;
					}
					else if (group.ContainsGroup(item) == true)
					{
						// Found a match within a nested group
						return true;
					}
				}
			}

			return false;
		}

		private void Object_NameChanged(object sender, NameChangeEventArgs e)
		{
			if (TraitHolderNameChanged != null)
			{
				// The renamed member becomes the holder in the arguments, and the group is the
				// sender.
				TraitHolderNameEventArgs args = new TraitHolderNameEventArgs((ITraitHolder)sender, e.OldName);
				TraitHolderNameChanged(this, args);
			}
		}

		/// <summary>
		/// Subscribes to the member's renames so they surface as TraitHolderNameChanged;
		/// OnRemoveComplete drops the same handler.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			((ITraitHolder) value).NameChanged += this.NameChangedHandler;

			if (AddingTraitHolder != null)
			{
				TraitHolderEventArgs args = new TraitHolderEventArgs();
				args.TraitHolders.Add((ITraitHolder)value);

				AddingTraitHolder(this, args);
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((ITraitHolder) value).NameChanged -= this.NameChangedHandler;

			if (RemovingTraitHolder != null)
			{
				TraitHolderEventArgs args = new TraitHolderEventArgs();
				args.TraitHolders.Add((ITraitHolder)value);

				RemovingTraitHolder(this, args);
			}
		}
		#endregion

		#region ISLEDSerializable Members

		public string SuggestedName
		{
			get
			{
				return DataLabel.Group;
			}
		}

		public virtual void Serialize(XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, this.Name);
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Priority, this.Priority);
			// The element is reused by name, so a flag from when the group was a priority group is
			// dropped here; PriorityGroup writes it again.
			XmlHelper.SafeRemoveChild(kParent, DataLabel.IsPriorityGroupActive);

			// The Members element is cleared and rewritten with one MemberName per member, in list
			// order.
			XmlNode members = XmlHelper.SafeCreateElement(kParent, DataLabel.Members);
			this.SerializeMembers(members);
		}

		private void SerializeMembers(XmlNode kParent)
		{
			kParent.RemoveAll();

			foreach (ITraitHolder holder in this)
			{
				XmlHelper.AppendElementWithText(kParent, DataLabel.MemberName, holder.Name);
			}
		}

		public virtual void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			this.Name = XmlHelper.GetTextValue(kParent, DataLabel.Name);
			try
			{
				// Probes for the element; SafeSelectElement throws ElementNotFoundException when
				// it is absent, and the priority then falls back to 0.
				XmlHelper.SafeSelectElement(kParent, DataLabel.Priority);
				this.Priority = XmlHelper.GetIntValue(kParent, DataLabel.Priority);
			}
			catch (ElementNotFoundException)
			{
				this.Priority = 0;
			}

			XmlNode members = XmlHelper.SafeSelectElement(kParent, DataLabel.Members);
			this.UnserializeMembers(members, depot);
		}

		private void UnserializeMembers(XmlNode kParent, ObjectDepot depot)
		{
			// Member names wait in this frame because the holders they name may not be loaded yet.
			ObjectDepot depotMembers = depot.PushWrite();
			ArrayList memberStrings = new ArrayList();
			depotMembers["memberNames"] = memberStrings;

			XmlNodeList nodelist = kParent.SelectNodes(DataLabel.MemberName);
			foreach (XmlNode node in nodelist)
			{
				// The text of each MemberName element is taken as a name.
				memberStrings.Add(node.FirstChild.Value);
			}
		}

		public virtual void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			ObjectDepot memberDepot = depot.PushRead();
			ArrayList memberStrings = (ArrayList) memberDepot["memberNames"];

			// Names that match no holder are skipped; found holders go through the usual insert
			// checks and events.
			foreach (string memberName in memberStrings)
			{
				ITraitHolder th = doc.GetTraitHolderByName(memberName);
				if (th != null)
				{
					this.Add(th);
				}
			}
		}

		#endregion
	}
}
