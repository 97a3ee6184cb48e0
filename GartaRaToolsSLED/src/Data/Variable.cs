/*
 * A Variable is a named float with a description, and VariableCollection is an ordered list of
 * them that is written to and read from XML. Serialize writes each variable into a child element
 * selected by its name and then removes child elements whose names no longer appear in the list,
 * so saving over an existing node keeps it in step with the collection. Unserialize appends one
 * Variable per child element in document order. Variables hold no references, so FixupRefs has
 * nothing to resolve.
 */
using System;
using System.Xml;
using System.Collections;
using System.Globalization;

using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// Summary description for Variables
    /// </summary>
    public class Variable
    {
        private string m_sName;
        private float m_fValue;
        private string m_sDescription;


        /// <summary>
        /// Default constructor; constructs a variable with no name or description.
        /// </summary>
        public Variable()
        {
        }

        /// <summary>
        /// Alternative constructor; constructs a variable with specified name and description.
        /// </summary>
        public Variable(string name, string desc)
        {
            // The value stays 0 until it is set or loaded.
            m_sName = name;
            m_sDescription = desc;
        }

        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }

        public float Value
        {
            get
            {
                return m_fValue;
            }
            set
            {
                m_fValue = value;
            }
        }

        public string Description
        {
            get
            {
                return m_sDescription;
            }
            set
            {
                m_sDescription = value;
            }
        }

        /// <summary>
        /// Returns the name only, which is null for a variable built with the default constructor
        /// until a name is assigned.
        /// </summary>
        public override string ToString()
        {
            return m_sName;
        }

        #region ISLEDSerializable
        public void Serialize(XmlNode parent)
        {
            XmlHelper.SafeReplaceValue(parent, DataLabel.Name, m_sName);
            XmlHelper.SafeReplaceValue(parent, DataLabel.Description, m_sDescription);
            // Written and read in the invariant number format, so the value is the same under
            // every culture.
            XmlHelper.SafeReplaceValue(parent, DataLabel.Value, m_fValue.ToString(CultureInfo.InvariantCulture));
        }

        public void Unserialize(XmlNode parent)
        {
            m_sName = XmlHelper.GetTextValue(parent, DataLabel.Name);
            m_sDescription = XmlHelper.GetTextValue(parent, DataLabel.Description);
            // Single.Parse throws when the text is not a number, which stops the whole collection
            // load. The invariant format also treats a comma as a group separator, so a stored
            // "1,5" reads as 15.
            m_fValue = Single.Parse(XmlHelper.GetTextValue(parent, DataLabel.Value), CultureInfo.InvariantCulture);
        }
        #endregion

    }

    public class VariableCollection : CollectionBase, ISLEDSerializable
    {
        #region Indexers
        public Variable this[int index]
        {
            get
            {
                return (Variable)List[index];
            }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Name lookup returns the first variable with that name, compared case-sensitively, and
        /// null when none matches.
        /// </summary>
        public Variable this[string name]
        {
            get
            {
                int index = IndexOfByName(name);
                if (index > -1)
                {
                    return this[index];
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion

        #region Methods
        public int Add(Variable val)
        {
            return List.Add(val);
        }

        public bool Contains(Variable item)
        {
            return List.Contains(item);
        }

        public int IndexOf(Variable item)
        {
            return List.IndexOf(item);
        }

        /// <summary>
        /// Linear scan that returns the position of the first variable whose Name equals the given
        /// string, or -1 when none does; for names A, B, B a search for B gives 1.
        /// </summary>
        public int IndexOfByName(string name)
        {
            int ret = -1;
            int index = 0;
            foreach (Variable var in List)
            {
                if (var.Name == name)
                {
                    ret = index;
                    break;
                }
                index++;
            }
            return ret;
        }

        public void Insert(int index, Variable item)
        {
            List.Insert(index, item);
        }

        public void Remove(Variable item)
        {
            List.Remove(item);
        }

        #endregion

        #region ISLEDSerializable

        public string SuggestedName
        {
            get { return DataLabel.Variables; }
        }

        public void Serialize(XmlNode parent)
        {
            // Replace existing variables
            foreach (Variable var in List)
            {
                XmlNode kVarElement = XmlHelper.SafeCreateElement(parent,
                    DataLabel.Variable + "[" + DataLabel.Name + "=" + XmlHelper.XPathLiteral(var.Name) + "]");

                var.Serialize(kVarElement);
            }

            // Remove any old ones
            TrimExtraneousNodes(parent);
        }

        /// <summary>
        /// Trim Variables nodes there might have been deleted.
        /// </summary>
        /// <param name="kParent"></param>
        private void TrimExtraneousNodes(XmlNode kParent)
        {
            XmlNodeList kVariables = kParent.SelectNodes(DataLabel.Variable);
            foreach (XmlNode kX in kVariables)
            {
                string sName = XmlHelper.GetTextValue(kX, DataLabel.Name);

                // This runs after the writes in Serialize, so only elements whose name matches no
                // variable are removed; for a node holding A, B and C and a list holding A and C,
                // the B element is removed.
                if (IndexOfByName(sName) == -1)
                    kParent.RemoveChild(kX);
            }
        }

        public void Unserialize(XmlNode parent, ObjectDepot depot)
        {
            XmlNodeList kVariables = parent.SelectNodes(DataLabel.Variable);
            for (int i = 0; i < kVariables.Count; i++)
            {
                Variable var = new Variable();
                var.Unserialize(kVariables[i]);

                // Items are appended to whatever the collection already holds, so loading into a
                // non-empty collection keeps the earlier variables, including any with the same
                // names.
                Add(var);
            }
        }

        public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
        {
            // No fixups
        }
        #endregion
    }

}
