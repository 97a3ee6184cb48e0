/*
 * Keeps LocalizationItem objects in insertion order, unique by Key. A hashtable maps each key to
 * the number it was added under. That number equals the item's list position as long as the
 * collection changes only through Add and Clear, so GetIndex needs no scan.
 */
using System;
using System.Collections;

namespace GartaRa.Common.Asset
{
	/// <summary>
	/// Summary description for LocalizationItemCollection.
	/// </summary>
	public class LocalizationItemCollection : CollectionBase
	{
		private int m_iCount = 0;
		private Hashtable m_kTable = new Hashtable();
		
		public LocalizationItem this[ int index ]  
		{
			get { return((LocalizationItem)List[index]); }
			set { List[index] = value; }
		}

		/// <summary>
		/// Returns -1 and adds nothing when the item is null or its key is already present.
		/// </summary>
		public int Add( LocalizationItem item )  
		{
			if (item != null && m_kTable.ContainsKey(item.Key) == false)
			{
				m_kTable.Add(item.Key,m_iCount++);
			   return(List.Add(item));
			}
			return -1;
		}
	
		public void Clear( )  
		{ 
			m_iCount = 0;
			m_kTable.Clear();

			List.Clear();
		}

		/// <summary>
		/// Returns -1 for a null or unknown key.
		/// </summary>
		public int GetIndex (string key)
		{
			try 
			{
				if (key != null && m_kTable.ContainsKey(key) == true)
				{
					return (int)m_kTable[key];   
				}

				return -1;
			}
			catch (Exception e)
			{
				System.Console.WriteLine(e.ToString());
				return -1;
			}
		}
	} // LocalizationItemCollection
}
