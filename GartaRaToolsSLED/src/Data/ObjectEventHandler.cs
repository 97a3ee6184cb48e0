namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for ObjectEventHandler.
	/// </summary>
	public delegate void ObjectEventHandler( object source, ObjectEventArgs e );
}
