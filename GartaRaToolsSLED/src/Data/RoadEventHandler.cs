namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for RoadEventHandler.
	/// </summary>
	public delegate void RoadEventHandler( object source, RoadEventArgs e );
}
