using System.Collections;
using System.Windows.Forms;
using System.Xml;

using GartaRa.Common;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;

using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// This is a collection of TargetGroups
    /// </summary>
    public class TargetGroupCollection : CollectionBase, ITraitHolderProvider, ISLEDSerializable
    {

        // Fired when an object is added to the collection
        public event TraitHolderEventHandler AddingTraitHolder;

        // Fired when an object is removed from the collection
        public event TraitHolderEventHandler RemovingTraitHolder;

        // Relayed from the contained object
        public event TraitHolderNameEventHandler TraitHolderNameChanged;

        /// <summary>
        /// Built once in the constructor and reused, so the same delegate instance is attached on
        /// insert and detached on remove; a fresh delegate each time would leave the old one
        /// attached.
        /// </summary>
        private NameChangeEventHandler NameChangedHandler = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public TargetGroupCollection()
        {
            NameChangedHandler += new NameChangeEventHandler(Object_NameChanged);
        }

        public TargetGroup this[int index] {
            get
            {
                return (TargetGroup)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Lookup is a linear scan that returns the first group whose name matches exactly; a null
        /// is returned when nothing matches, and with duplicate names the later ones are never
        /// found.
        /// </summary>
        public TargetGroup this[string name] {
            get
            {
                foreach (TargetGroup kObj in List) {
                    // case sensitive!!! Important for other things.
                    if (kObj.Name.Equals(name))
                        return kObj;
                }
                return null;
            }
        }

        public int Add(TargetGroup val)
        {
            return List.Add(val);
        }

        public bool Contains(TargetGroup item)
        {
            return List.Contains(item);
        }

        public void Remove(TargetGroup item)
        {
            List.Remove(item);
        }

        /// <summary>
        /// Asks every group to drop its members that point at the given trait holder, so none keeps
        /// a stale reference once that holder is gone.
        /// </summary>
        public void RemoveReferencesTo(ITraitHolder th)
        {
            foreach (TargetGroup group in List) {
                group.RemoveReferencesTo(th);
            }
        }

        public void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
        {
            foreach (TargetGroup group in List) {
                group.ReplaceReferencesTo(primary, newcomer);
            }
        }

        /// <summary>
        /// Same linear, first-match search as the string indexer, but compares with == and returns
        /// the group as an ITraitHolder.
        /// </summary>
        public ITraitHolder GetTraitHolderByName(string Name)
        {
            foreach (ITraitHolder th in List) {
                if (th.Name == Name)
                    return th;
            }
            return null;
        }

        /// <summary>
        /// This relays a TraitHolder's NameChanged event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Object_NameChanged(object sender, NameChangeEventArgs e)
        {
            // The relayed event carries this collection as sender and the renamed holder plus its
            // old name in the arguments.
            if (TraitHolderNameChanged != null) {

                TraitHolderNameEventArgs kArg = new TraitHolderNameEventArgs(
                    (ITraitHolder)sender, e.OldName);

                TraitHolderNameChanged(this, kArg);
            }
        }

        /// <summary>
        /// Override to provide handlers.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnInsertComplete(int index, object value)
        {
            ((ITraitHolder)value).NameChanged += NameChangedHandler;
            // The NameChanged subscription is made before the event fires, so a listener that
            // renames the new group already gets the relayed rename.
            if (AddingTraitHolder != null) {
                // Create arguments
                TraitHolderEventArgs kArgs = new TraitHolderEventArgs();
                kArgs.TraitHolders.Add((ITraitHolder)value);

                // Fire event
                AddingTraitHolder(this, kArgs);
            }
        }

        /// <summary>
        /// Override to provide handlers.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        protected override void OnRemoveComplete(int index, object value)
        {
            ((ITraitHolder)value).NameChanged -= NameChangedHandler;
            // Unsubscribing first means a removed group's later renames are never relayed by this
            // collection.
            if (RemovingTraitHolder != null) {
                // Create arguments
                TraitHolderEventArgs kArgs = new TraitHolderEventArgs();
                kArgs.TraitHolders.Add((ITraitHolder)value);

                // Fire event
                RemovingTraitHolder(this, kArgs);
            }
        }

        #region ISLEDSerializable implementation with delegation

        public string SuggestedName {
            get
            {
                return DataLabel.TargetGroups;
            }
        }

        public void Serialize(XmlNode kParent)
        {
            // Loop through the target groups and serialize each into its own node
            foreach (TargetGroup kObj in List) {
                // The element is found or created by a name predicate, so saving again rewrites
                // the existing node for each group instead of appending a duplicate.
                XmlNode kElement = XmlHelper.SafeCreateElement(kParent,
                    DataLabel.TargetGroup + "[" +
                    DataLabel.Name + "=" + XmlHelper.XPathLiteral(kObj.Name) + "]");
                kObj.Serialize(kElement);
            }

            // Trim any nodes that are left over.
            TrimExtraneousNodes(kParent);
        }

        /// <summary>
        /// Trim the nodes so the xml only has the current target groups and doesn't have any silly extras.
        /// </summary>
        /// <param name="kParent"></param>
        private void TrimExtraneousNodes(XmlNode kParent)
        {
            // Runs after every current group has been written, so only nodes whose name matches no
            // group in the list are dropped; a node with no name is always dropped.
            XmlNodeList kAllTargetGroups = kParent.SelectNodes(DataLabel.TargetGroup);
            foreach (XmlNode kNode in kAllTargetGroups) {
                string sName = XmlHelper.GetTextValue(kNode, DataLabel.Name);
                if ((sName == null) || ((TargetGroup)this[sName] == null)) {
                    kParent.RemoveChild(kNode);
                }

            }
        }

        public void Unserialize(XmlNode kParent, ObjectDepot depot)
        {
            XmlNodeList kAllTargetGroups = kParent.SelectNodes(DataLabel.TargetGroup);
            // Each node becomes a new group appended to the list; group references inside are only
            // resolved later in FixupRefs, once every object has been loaded.
            for (int i = 0; i < kAllTargetGroups.Count; i++) {
                // Unserialize the TargetGroup
                TargetGroup kTarG = new TargetGroup();
                kTarG.Unserialize(kAllTargetGroups[i], depot);
                Add(kTarG);
            }
        }

        public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
        {
            foreach (TargetGroup kTarG in List) {
                kTarG.FixupRefs(doc, depot);
            }
        }

        #endregion

    }
}
