/*
 * Maps nameable objects to integer IDs in a Hashtable. A null key or one never assigned reads as
 * 0, and enumerating yields DictionaryEntry pairs.
 */
using System.Collections;
using GartaRa.Common;

namespace GartaRa.Tools.SLED.Tesla
{
	public class IDTable : IEnumerable
	{
		Hashtable m_Table = new Hashtable();

		public IDTable() {}

		public int this[INameable o]
		{
			get
			{
				if(o == null)
				{
					return 0;

				}
				return m_Table[o] == null ? 0 : (int)m_Table[o];
			}
			set
			{
				m_Table[o] = value;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_Table.GetEnumerator();
		}

		public void Clear()
		{
			m_Table.Clear();
		}
	}
}
