namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for TraitHolderEventHandler.
	/// </summary>
	public delegate void TraitHolderEventHandler(object source, TraitHolderEventArgs e);
}
