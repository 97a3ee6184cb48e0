/*
 * Keeps a named property whose value is stored not in itself but in the AddedPropertyTable of the
 * object bound as DataSource, keyed by Name. Reads, writes and Reset all go through the
 * PropertyHolder cast, so while DataSource is not an IPropertyHolder the value reads as null.
 */
namespace GartaRa.Common.Controls
{
    using System;

    public class AddedProperty : Property
    {
        private Type m_kType;

        public AddedProperty(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Copies the descriptive settings to a new instance; DataSource is not copied, so the copy
        /// reads null until it is bound.
        /// </summary>
        public object Clone()
        {
            AddedProperty ret = new AddedProperty(Name);
            ret.Type = Type;
            ret.Editor = Editor;
            ret.EditorArgs = EditorArgs;
            ret.InternalReadOnly = InternalReadOnly;
            ret.Hidden = Hidden;
            return ret;
        }

        public override Type Type
        {
            set { m_kType = value; }
            get { return m_kType; }
        }

        public override object Value
        {
            get
            {
                object ret = null;
                if (PropertyHolder != null)
                {
                    ret = PropertyHolder.AddedPropertyTable[Name];
                }
                return ret;
            }
            set
            {
                // Null means no entry: the key is removed rather than storing null, the same
                // result as Reset.
                if(value == null)
                {
                    PropertyHolder.AddedPropertyTable.Remove(Name);
                }
                else
                {
                    PropertyHolder.AddedPropertyTable[Name] = value;
                }
            }
        }

        public override void Reset()
        {
            PropertyHolder.AddedPropertyTable.Remove(Name);
        }

        public IPropertyHolder PropertyHolder
        {
            get { return DataSource as IPropertyHolder; }
        }
    }
}
