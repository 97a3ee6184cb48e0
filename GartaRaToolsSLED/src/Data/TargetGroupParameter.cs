/*
 * A parameter whose value is a reference to a TargetGroup, saved as the group's name and resolved
 * back to the object after loading. Unserialize stores the name in the object depot, and FixupRefs
 * looks it up in the document's TargetGroups.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;

using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// A parameter that refers to a TargetGroup.
    /// </summary>
    public class TargetGroupParameter : Parameter
    {
        private TargetGroup m_TargetGroup;

        /// <summary>
        /// Default constructor
        /// </summary>
        public TargetGroupParameter()
        {
        }

        /// <summary>
        /// Excluded from XmlSerializer; the group is saved by name through Serialize instead.
        /// </summary>
        [XmlIgnore]
        public TargetGroup Value
        {
            get
            {
                return m_TargetGroup;
            }
            set
            {
                m_TargetGroup = value;
            }
        }

        public override Parameter Clone()
        {
            TargetGroupParameter kClone = new TargetGroupParameter();
            // The clone shares the same TargetGroup object rather than a copy of it.
            kClone.Value = m_TargetGroup;
            return kClone;
        }

        public override Form GetDialog()
        {
            TargetGroupParamDlg dlg = new TargetGroupParamDlg();
            dlg.EditObject = this;
            return dlg;
        }

        public override string ToString()
        {
            if (m_TargetGroup != null)
                return m_TargetGroup.Name;
            return "undefined";
        }

        #region ISLEDSerializable
        public override void Serialize(XmlNode kParent)
        {
            // With no group set, nothing is written, so a value node is produced only for a
            // parameter that has a group.
            if (Value != null)
                XmlHelper.SafeReplaceValue(kParent, DataLabel.Value, Value.Name);
        }

        public override void Unserialize(XmlNode kParent, ObjectDepot depot)
        {
            ObjectDepot kDep = depot.PushWrite();
            if (kParent != null)
                kDep[DataLabel.Value] = XmlHelper.GetTextValue(kParent, DataLabel.Value, (string)null); // real group is set in FixupRefs
        }

        public override void FixupRefs(SLEDDoc doc, ObjectDepot depot)
        {
            ObjectDepot kDep = depot.PushRead();
            Value = doc.TargetGroups[(string)kDep[DataLabel.Value]];
        }
        #endregion
    }
}
