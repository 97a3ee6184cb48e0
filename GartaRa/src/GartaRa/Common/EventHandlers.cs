namespace GartaRa.Common {
	/// <summary>
	/// This is a simple delegate that can receive notifications about a list view item
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="args"></param>
	public delegate void ListViewItemEventHandler(object sender, ListViewItemEventArgs args);

	/// <summary>
	/// This is a simple delegate that can receive notifications that a name has changed
	/// </summary>
	/// <param name="sender"></param>
	/// <param name="e"></param>
	public delegate void NameChangeEventHandler(object sender, NameChangeEventArgs e);
}
