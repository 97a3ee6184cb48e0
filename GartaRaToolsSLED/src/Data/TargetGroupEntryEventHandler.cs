namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for TargetGroupEntryEventHandler.
	/// </summary>
	public delegate void TargetGroupEntryEventHandler(object sender, TargetGroupEntryEventArgs args);
}
