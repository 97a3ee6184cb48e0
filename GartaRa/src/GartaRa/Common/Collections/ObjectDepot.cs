using System;
using System.Collections;

namespace GartaRa.Common.Collections
{
	/// <remarks>
	/// Holds what Unserialize reads until FixupRefs can resolve it. Every PushWrite adds a new
	/// sub-depot; every PushRead returns the next one, in the order they were written, so each
	/// FixupRefs must push in the same order as its Unserialize did.
	/// </remarks>
	public class ObjectDepot
	{
		private Hashtable m_kObjects = new Hashtable();
		private ArrayList m_kDepots = new ArrayList();
		private int m_iReadIndex = 0;

		/// <summary>
		/// The object stored under key; null when nothing was stored under it.
		/// </summary>
		public object this[string key]
		{
			get { return m_kObjects[key]; }
			set { m_kObjects[key] = value; }
		}

		/// <summary>
		/// Adds a new sub-depot at the end and returns it.
		/// </summary>
		public ObjectDepot PushWrite()
		{
			ObjectDepot depot = new ObjectDepot();
			m_kDepots.Add(depot);
			return depot;
		}

		/// <summary>
		/// Returns the next sub-depot that PushWrite added.
		/// </summary>
		public ObjectDepot PushRead()
		{
			return (ObjectDepot)m_kDepots[m_iReadIndex++];
		}
	}
}
