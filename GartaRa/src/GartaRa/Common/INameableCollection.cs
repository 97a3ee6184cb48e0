namespace GartaRa.Common
{
	/// <summary>
	/// A collection that reports name changes of its items
	/// </summary>
	public interface INameableCollection
	{
		/// <summary>
		/// This is fired when the name of an item is changed
		/// </summary>
		event NameChangeEventHandler ItemNameChanged;
	}
}
