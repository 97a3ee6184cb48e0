using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// An ordered list of trait holders.
	/// </summary>
	public class TraitHolderCollection : CollectionBase
	{
		public void Add(ITraitHolder item)
		{
			List.Add(item);
		}

		public void Remove(ITraitHolder item)
		{
			List.Remove(item);
		}
	}
}
