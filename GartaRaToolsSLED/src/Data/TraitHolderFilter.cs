using System;
using System.Collections;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// The object types whose objects are left out of the object lists and the selection.
	/// </summary>
	public class TraitHolderFilter
	{
		private Hashtable m_kFilteredTypes = new Hashtable();

		public event EventHandler FilterChanged;

		public void AddFilteredType(ObjectType type)
		{
			m_kFilteredTypes[type] = true;
			OnFilterChanged();
		}

		public void RemoveFilteredType(ObjectType type)
		{
			m_kFilteredTypes.Remove(type);
			OnFilterChanged();
		}

		public bool IsTypeFiltered(ObjectType type)
		{
			return m_kFilteredTypes.Contains(type);
		}

		/// <summary>
		/// Only game objects are filtered, by their type; groups and other holders never are.
		/// </summary>
		public bool IsTraitHolderFiltered(ITraitHolder th)
		{
			GameObject kObject = th as GameObject;
			return kObject != null && m_kFilteredTypes.Contains(kObject.Type);
		}

		private void OnFilterChanged()
		{
			if (FilterChanged != null)
			{
				FilterChanged(this, EventArgs.Empty);
			}
		}
	}
}
