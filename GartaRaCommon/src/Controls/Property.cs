/*
 * Describes one named, editable property: its editor type and arguments, read-only and hidden
 * flags, and the object it reads from. Type and Value here are empty defaults that return null and
 * ignore writes, so a subclass supplies the real storage, and SetValueFromString converts text
 * through whatever Type and Value that subclass provides.
 */
namespace GartaRa.Common.Controls
{
    using System;

    public class Property
    {
        private Type m_Editor;
        private bool m_bInternalReadOnly;
        private string m_sName = string.Empty;
        private object[] m_kEditorArgs = null;
        private object m_DataSource = null;
        private bool m_bHidden = false;

        public Property(string name)
        {
            m_sName = name;
        }

        public string Name
        {
            get { return m_sName; }
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual Type Type
        {
            get { return null; }
            set { }
        }

        public virtual Type Editor
        {
            set { m_Editor = value; }
            get { return m_Editor; }
        }

        public virtual object[] EditorArgs
        {
            get { return m_kEditorArgs; }
            set { m_kEditorArgs = value; }
        }

        public virtual bool ReadOnly
        {
            // ReadOnly routes through InternalReadOnly so a subclass can override the public flag
            // while the stored flag stays reachable, as AddedProperty.Clone relies on.
            set { InternalReadOnly = value; }
            get { return InternalReadOnly; }
        }

        protected bool InternalReadOnly
        {
            set { m_bInternalReadOnly = value; }
            get { return m_bInternalReadOnly; }
        }

        public virtual object DataSource
        {
            set { m_DataSource = value; }
            get { return m_DataSource; }
        }

        public virtual bool Hidden
        {
            set { m_bHidden = value; }
            get { return m_bHidden; }
        }

        public virtual object Value
        {
            get { return null; }
            set { }
        }

        public virtual void Reset()
        {
        }

        public void SetValueFromString(string s)
        {
            // Only FormatException is absorbed, leaving Value as it was; other exceptions, such as
            // from a null s or an out-of-range number, reach the caller.
            try
            {
                // Text is converted by Type: "YES" becomes true for bool, while "1" becomes false;
                // any other Type leaves Value untouched. Numbers parse with the current culture.
                if (Type == typeof(int))
                {
                    Value = int.Parse(s);
                }
                else if (Type == typeof(float))
                {
                    Value = float.Parse(s);
                }
                else if (Type == typeof(bool))
                {
                    Value = (s.ToLower().Equals("true") || s.ToLower().Equals("yes"));
                }
                else if (Type == typeof(string))
                {
                    Value = s;
                }
            }
            catch (FormatException)
            {
            }
        }
    }
}
