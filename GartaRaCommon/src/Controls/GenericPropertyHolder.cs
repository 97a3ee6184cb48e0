/*
 * Wraps an object whose properties mirror a remote object reached through the shared TeslaClient
 * instance. CreateRemote, UpdateRemote, QueryRemote and DestroyRemote pass this object to that
 * client, and do nothing while no client instance exists. SuspendUpdate blocks only updates and
 * queries. The PropertySet is built lazily on first read, seeded from the remote type name
 * registered for the runtime type.
 */
using System.ComponentModel;
using System.Collections;

namespace GartaRa.Common.Controls
{
    public class GenericPropertyHolder : IPropertyHolder
    {
        public GenericPropertyHolder()
        {
            m_kAddedPropertyTable = new System.Collections.Hashtable();
        }

        /// <summary>
        /// Creates the remote counterpart, then pushes the current property values to it in a
        /// second call.
        /// </summary>
        public virtual void CreateRemote()
        {
            if (ViewPanel.TeslaClient.Instance != null)
            {
                ViewPanel.TeslaClient.Instance.CreateRemoteObject(this);
                ViewPanel.TeslaClient.Instance.UpdateRemoteObject(this);
            }
        }

       
        public virtual void DestroyRemote()
        {
            if (ViewPanel.TeslaClient.Instance != null)
            {
                ViewPanel.TeslaClient.Instance.DeleteRemoteObject(this);
            }
        }

        
        public virtual void UpdateRemote()
        {
            // While SuspendUpdate is true the call is dropped, not queued, so a later UpdateRemote
            // is needed to send the state.
            if (SuspendUpdate == false)
            {
                if (ViewPanel.TeslaClient.Instance != null)
                {
                    ViewPanel.TeslaClient.Instance.UpdateRemoteObject(this);
                }
            }
        }

        
        public virtual void QueryRemote()
        {
            if (SuspendUpdate == false)
            {
                if (ViewPanel.TeslaClient.Instance != null)
                {
                    ViewPanel.TeslaClient.Instance.QueryRemoteObject(this);
                }
            }
        }


        [Browsable(false)]
        public PropertySet PropertySet
        {
            get
            {
                if (m_PropertySet == null)
                {
                    CreatePropertySet();
                }
                return m_PropertySet;
            }
        }


        /// <summary>
        /// m_PropertySet must be assigned before the last line reads the PropertySet property,
        /// because that getter calls back here while the field is null. A type with no registered
        /// remote name adds properties for "unknown".
        /// </summary>
        protected virtual void CreatePropertySet()
        {
            m_PropertySet = PropertySet.CreatePropertySet(this);
            string sRemoteName = ViewPanel.RemoteTypeRegistry.GetRemoteTypeFromType(this.GetType());
            PropertySet.AddRemoteProperties(sRemoteName);
        }


        public System.Collections.Hashtable AddedPropertyTable
        {
            get
            {
                return m_kAddedPropertyTable;
            }
        }

        public bool SuspendUpdate
        {
            get
            {
                return m_bSuspendUpdate;
            }

            set
            {
                m_bSuspendUpdate = value;
            }
        }

        virtual public void OnObjectQueried()
        { }

        bool m_bSuspendUpdate = false;

        PropertySet m_PropertySet = null;
        System.Collections.Hashtable m_kAddedPropertyTable;
    }
}
