/*
 * Declares editing metadata that can be placed only on properties: a display name, a remote name,
 * flags for remote null, hidden and read-only, and an editor type with its arguments. Every
 * setting is optional; strings default to empty, flags to false, and Editor and EditorArgs to
 * null.
 */
namespace GartaRa.Common.Controls
{
    using System;

    [AttributeUsage(AttributeTargets.Property)]
    public class EditPropertyAttribute : Attribute
    {
        private object[] m_kEditorArgs;
        private string m_sDisplayName = string.Empty;
        private string m_sRemoteName = string.Empty;
        private bool m_bRemoteNull = false;
        private bool m_bHidden = false;
        private bool m_bReadOnly = false;
        private Type m_Editor = null;

        public EditPropertyAttribute()
        {
        }

        public string DisplayName
        {
            set { m_sDisplayName = value; }
            get { return m_sDisplayName; }
        }

        public string RemoteName
        {
            set { m_sRemoteName = value; }
            get { return m_sRemoteName; }
        }

        public bool RemoteNull
        {
            set { m_bRemoteNull = value; }
            get { return m_bRemoteNull; }
        }

        public bool Hidden
        {
            set { m_bHidden = value; }
            get { return m_bHidden; }
        }

        public bool ReadOnly
        {
            set { m_bReadOnly = value; }
            get { return m_bReadOnly; }
        }

        public Type Editor
        {
            set { m_Editor = value; }
            get { return m_Editor; }
        }

        public object[] EditorArgs
        {
            // The array is stored as given, so later changes to it by the caller show through
            // here.
            set { m_kEditorArgs = value; }
            get { return m_kEditorArgs; }
        }
    }
}
