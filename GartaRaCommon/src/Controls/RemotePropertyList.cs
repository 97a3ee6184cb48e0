/*
 * Keeps a process-wide table of remote property lists by name, each mapping a remote property name
 * to its Type; PropertySet.AddRemoteProperties reads it to add matching properties.
 */
using System;
using System.Collections;

namespace GartaRa.Common.Controls
{
	public class RemotePropertyList
	{
        private static Hashtable m_kRemoteNameToListTable;

        private Hashtable m_kPropertyNameToTypeMap = new Hashtable();
        private readonly string m_sName;

        static RemotePropertyList()
        {
            m_kRemoteNameToListTable = new Hashtable();
        }

        public static RemotePropertyList GetRemotePropertyList(string sRemoteName)
        {
            // An unknown name returns null.
            return (RemotePropertyList)m_kRemoteNameToListTable[sRemoteName];
        }

        public RemotePropertyList(string sRemoteName)
        {
            m_sName = sRemoteName;
            // Constructing a list under a name already registered replaces the earlier list.
            m_kRemoteNameToListTable[sRemoteName] = this;
        }

        public Hashtable PropertyNameToTypeMap
        {
            get
            {
                return m_kPropertyNameToTypeMap;
            }
        }

        public string Name
        {
            get
            {
                return m_sName;
            }
        }

        public void AddProperty(string sRemoteName, Type kType)
        {
            // Hashtable.Add throws when the name is already present.
            m_kPropertyNameToTypeMap.Add(sRemoteName, kType);
        }
	}
}
