/*
 * Pairs a trait holder with a priority for use in a target group, forwarding name and trait
 * queries to the holder and reporting priority changes through PropertiesChanged. Loading happens
 * in two steps: Unserialize reads only the holder's name and the priority, and FixupRefs later
 * resolves that name to a holder object through the document. TargetGroupEntryEventArgs carries
 * the changed entry to PropertiesChanged handlers.
 */
using System;
using System.Xml;
using System.Collections;

using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// Arguments that provide information about TargetGroupEntry events
    /// </summary>
    public class TargetGroupEntryEventArgs : EventArgs
    {

        public TargetGroupEntry tge;

        public TargetGroupEntryEventArgs(TargetGroupEntry entry)
        {
            tge = entry;
        }
    }

    public class TargetGroupEntry : ITraitHolder, INameable
    {
        private ITraitHolder m_TraitHolder = null;
        private int m_iPriority = 0;

        /// <summary>
        /// Empty default constructor (for building standard SLED data).
        /// </summary>
        public TargetGroupEntry()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="th"></param>
        /// <param name="iPriority"></param>
        public TargetGroupEntry(ITraitHolder th, int iPriority)
        {
            // The priority is stored as given, without the 0 to 100 check that the Priority setter
            // applies.
            m_TraitHolder = th;
            m_iPriority = iPriority;
        }

        /// <summary>
        /// Used to detect changes of TraitHolder name
        /// </summary>
        public event NameChangeEventHandler NameChanged;

        /// <summary>
        /// Used to detect changes of properties excluding Name
        /// </summary>
        public event TargetGroupEntryEventHandler PropertiesChanged;

        /// <summary>
        /// Empty string rather than null while no trait holder is attached, so Serialize still
        /// writes a name value.
        /// </summary>
        public string Name
        {
            get
            {
                string strName = string.Empty;
                if (m_TraitHolder != null) {
                    strName = m_TraitHolder.Name;
                }
                return strName;
            }
        }

        /// <summary>
        /// Get traits from TraitHolder
        /// </summary>
        /// <returns></returns>
        public IEnumerable GetTraits()
        {
            // Without a holder there are no traits to return, and the caller gets null rather than
            // an empty sequence.
            if (m_TraitHolder == null)
                return null;
            return m_TraitHolder.GetTraits();
        }

        /// <summary>
        /// Arbitrary trait check.
        /// </summary>
        /// <param name="trait"></param>
        /// <returns></returns>
        public bool HasTrait(string trait)
        {
            if (m_TraitHolder == null)
                return false;
            return m_TraitHolder.HasTrait(trait);
        }

        /// <summary>
        /// ITraitholder
        /// </summary>
        public ITraitHolder TraitHolder
        {
            get
            {
                return m_TraitHolder;
            }
            set
            {
                m_TraitHolder = value;
            }
        }

        /// <summary>
        /// Priority; 0 = hightest, 100 = lowest
        /// </summary>
        [EditProperty]
        public int Priority
        {
            get
            {
                return m_iPriority;
            }
            set
            {
                // Setting the current value, or a value outside 0 to 100, leaves the priority
                // unchanged and raises no event; for example, setting 150 on an entry at 20 keeps
                // 20.
                if (m_iPriority != value) {

                    // Value must be between 0 and 100
                    if (value >= 0 && value <= 100) {

                        m_iPriority = value;
                        OnPropertiesChanged();
                    }
                }
            }
        }

        protected void OnPropertiesChanged()
        {
            if (PropertiesChanged != null)
                PropertiesChanged(this, new TargetGroupEntryEventArgs(this));
        }
        #region ISLEDSerializable
        public void Serialize(System.Xml.XmlNode kParent)
        {
            XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, Name);
            XmlHelper.SafeReplaceValue(kParent, DataLabel.Priority, Priority);
        }

        public void Unserialize(System.Xml.XmlNode kParent,
            GartaRa.Common.Collections.ObjectDepot depot)
        {

            ObjectDepot kDep = depot.PushWrite();

            string sType = XmlHelper.GetTextValue(kParent, DataLabel.Name);
            kDep["THName"] = sType; // real name is set in FixupRefs
            // The stored number is read as a float and truncated by the cast, so 7.9 becomes 7. It
            // then goes through the Priority setter, so an out-of-range stored value leaves the
            // current priority, which is 0 on an entry made with the default constructor.
            Priority = (int)XmlHelper.GetFloatValue(kParent, DataLabel.Priority);
        }

        public void FixupRefs(SLEDDoc doc, GartaRa.Common.Collections.ObjectDepot depot)
        {
            // The name that Unserialize recorded under THName is read back here, when the document
            // can look trait holders up by name.
            ObjectDepot kDep = depot.PushRead();
            string sName = (string)kDep["THName"];
            TraitHolder = doc.GetTraitHolderByName(sName);
        }
        #endregion

    }

}
