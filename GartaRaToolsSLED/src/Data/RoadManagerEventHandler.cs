namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for RoadManagerEventHandler.
	/// </summary>
	public delegate void RoadManagerEventHandler( object source, RoadManagerEventArgs e );
}
