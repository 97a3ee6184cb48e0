namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for PageEventHandler.
	/// </summary>
	public delegate void PageEventHandler(object source, PageEventArgs e);
}
