/*
 * Wraps another Property so that setting its value also sends the holder object to a remote
 * client. Type, editor, arguments, read-only flag, visibility, value and reset all go to the
 * wrapped property; the wrapper adds a remote name and a RemoteNull flag, and PropertySet finds it
 * by that remote name.
 */
using System;

namespace GartaRa.Common.Controls
{
	public class RemoteProperty : Property
    {
        /// <summary>
        /// Shared by every instance; while it is null, value changes stay local.
        /// </summary>
        public static ViewPanel.TeslaClient Client;

        private Property m_WrappedProperty;
        private string   m_sRemoteName = String.Empty;
        private bool     m_bRemoteNull = false;

        /// <summary>
        /// Takes the wrapped property's name and data source at construction; later DataSource
        /// changes through this wrapper reach both.
        /// </summary>
        public RemoteProperty(Property src, string sRemoteName)
			: base(src.Name)
        {
			m_WrappedProperty = src;
            m_sRemoteName = sRemoteName;

            base.DataSource = m_WrappedProperty.DataSource;
        }

        public override Type Type
        {
            get
            {
                return m_WrappedProperty.Type;
            }

            set
            {
                m_WrappedProperty.Type = value;
            }
        }

		public string PropertyName
		{
			get
			{
				// Empty when the wrapped property is not an ObjectProperty, and PropertySet then
				// keeps Name as the XML element name.
				if (m_WrappedProperty is ObjectProperty)
					return ((ObjectProperty)m_WrappedProperty).PropertyName;
				else
					return String.Empty;
			}
		}

        public override Type Editor
        {
            get
            {
                return m_WrappedProperty.Editor;
            }
            set
            {
                m_WrappedProperty.Editor = value;
            }
        }

        public override object[] EditorArgs
        {
            get
            {
                return m_WrappedProperty.EditorArgs;
            }
            set
            {
                m_WrappedProperty.EditorArgs = value;
            }
        }

        public override bool ReadOnly
        {
            get
            {
                return m_WrappedProperty.ReadOnly;
            }
        }

        public override object DataSource
        {
            set
            {
                base.DataSource = value;
                m_WrappedProperty.DataSource = value;
            }
        }

        public override object Value
        {
            get
            {
                return m_WrappedProperty.Value;
            }
            set
            {
                m_WrappedProperty.Value = value;
                // The update is sent only when a client is set and the data source is an
                // IPropertyHolder that is not suspending updates; the wrapped value is set in
                // every case.
                if (Client != null && DataSource is IPropertyHolder && ! ((IPropertyHolder)DataSource).SuspendUpdate)
                {
                    Client.UpdateRemoteObject((IPropertyHolder)DataSource);
                }
            }
        }

        public override void Reset()
        {
            m_WrappedProperty.Reset();
        }

        public virtual string RemoteName
        {
            get 
            {
                return m_sRemoteName;
            }
            set
            {
                m_sRemoteName = value;
            }
        }

        public bool RemoteNull
        {
            get
            {
                return m_bRemoteNull;
            }
            set
            {
                m_bRemoteNull = value;
            }
        }

		public override bool Hidden
		{
			get
			{
				return m_WrappedProperty.Hidden;
			}
			set
			{
				m_WrappedProperty.Hidden = value;
			}
		}
	}
}
