using System.Collections;

namespace GartaRa.Common.Utils
{
	/// <summary>
	/// Adapts a dictionary enumerator so that foreach sees only the values.
	/// </summary>
	public class DictionaryToNormalEnumerator : IEnumerator
	{
		private IDictionaryEnumerator m_dictEnumerator = null;
		
		public DictionaryToNormalEnumerator(IDictionaryEnumerator enumerator)
		{
			m_dictEnumerator = enumerator;
		}
		
		// Returns only the value (not the key) of the current item in the dictionary.
		public object Current
		{
			get
			{
				return m_dictEnumerator.Value;
			}
		}
		
		public bool MoveNext()
		{
			return m_dictEnumerator.MoveNext();
		}
		
		public void Reset()
		{
			m_dictEnumerator.Reset();
		}
	}
}
