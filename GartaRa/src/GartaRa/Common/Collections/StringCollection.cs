using System;
using System.Collections;


namespace GartaRa.Common.Collections
{
	/// <remarks>
	/// Replacement for .NET's StringCollection type until Xml Schema is supported
	/// </remarks>
	 public class StringCollection : CollectionBase 
	 {
		/// <summary>
		/// Shared instance; anything added to it is seen by every caller that uses Empty.
		/// </summary>
		public static readonly StringCollection Empty = new StringCollection();
		
		/// <summary>
		/// Defines the string collection's indexer.
		/// </summary>
		public string this[int index] 
		{
			get { return (string)List[index]; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Appends to target without clearing it, so existing entries stay and duplicates are kept.
		/// </summary>
		public void CopyTo(StringCollection target)
		{
			foreach (string name in this.List)
			{
				target.Add(name);
			}
		}

		public int Add(string value) 
		{
			return List.Add(value);
		}

		public bool Contains(string value) 
		{
			return List.Contains(value);
		}

		public int IndexOf(string value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// Remove the specified string from the string collection.
		/// </summary>
		public void Remove(string value) 
		{
			// Removes only the first matching entry; a missing value is ignored.
			List.Remove(value);
		}
	}
	    /// <summary>
    /// Simple associative Dictionary that maps a string to another string.
    /// </summary>
    public class StringTable : IEnumerable
    {
        private Hashtable Table;

        public StringTable()
        {
            Table = new Hashtable();
        }

		/// <summary>
		/// Defines the string table's indexer.
		/// </summary>
		public string this[string key]
		{
			// Returns null for a missing key rather than throwing.
			get { return (string) Table[key]; }
			set { Table[key] = value; }
		}

        public bool Contains(string key)
        {
            return Table.Contains(key);
        }

        public IEnumerator GetEnumerator()
        {
            // Yields DictionaryEntry items, not plain strings.
            return Table.GetEnumerator();
        }
    }
}
