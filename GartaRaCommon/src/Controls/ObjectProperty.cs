/*
 * Exposes one public property of the object in DataSource as a Property, and reads, writes and
 * types it through reflection on every access. Nothing is cached, so DataSource can change at any
 * time. DataSource must be non-null, and PropertyName must name a public property on its runtime
 * type, or the lookups fail.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Reflection;


namespace GartaRa.Common.Controls
{
    public class ObjectProperty : Property
    {
        public ObjectProperty(string name)
            : base(name)
        {
            // With one argument, the display name also serves as the reflected property name.
            m_sPropertyName = name;
        }

        public ObjectProperty(string name, string propertyName)
            : base(name)
        {
            m_sPropertyName = propertyName;
        }
        
        public string PropertyName
        {
            get { return m_sPropertyName; }
        }

        public override Type Type
        {
            get { return GetObjectProperty().PropertyType; }
            // The setter does nothing; the type always comes from the reflected property.
            set {}
        }

        public override bool ReadOnly
        {
            get { if (InternalReadOnly) return true;
                // A property with no public setter, including one whose setter is non-public,
                // reports itself as read-only.
                return (GetSetMethod() == null);
            }
        }

        public override object Value
        {
            get { return GetGetMethod().Invoke(DataSource, null); }
            set { GetSetMethod().Invoke(DataSource, new object[] { value }); }
        }


        public override void Reset()
        {
            // The separate flag lets null be a real default; while the flag is unset, Reset leaves
            // the value alone.
            if (HasDefaultValue)
            {
                this.Value = DefaultValue;
            }
        }

        public object DefaultValue
        {
            get { return m_DefaultValue; }
            set { m_DefaultValue = value; }
        }

        public bool HasDefaultValue
        {
            get { return m_bHasDefaultValue; }
            set { m_bHasDefaultValue = value; }
        }

        private PropertyInfo GetObjectProperty()
        {
            Type t = DataSource.GetType();
            return t.GetProperty(PropertyName);
        }

        private MethodInfo GetGetMethod()
        {
            PropertyInfo p = GetObjectProperty();
            return p.GetGetMethod();
        }

        private MethodInfo GetSetMethod()
        {
            PropertyInfo p = GetObjectProperty();
            return p.GetSetMethod();
        }

        private string m_sPropertyName;
        private object m_DefaultValue = null;
        private bool m_bHasDefaultValue = false;
    }
}
