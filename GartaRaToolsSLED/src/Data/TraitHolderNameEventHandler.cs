namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for TraitHolderNameEventHandler.
	/// </summary>
	public delegate void TraitHolderNameEventHandler(object source, TraitHolderNameEventArgs e);
}
