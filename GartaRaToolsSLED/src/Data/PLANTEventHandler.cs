/*
 * Declares the delegate signature for handlers receiving PLANTEventArgs.
 */
namespace GartaRa.Tools.SLED.Data
{
	public delegate void PLANTEventHandler(object sender, PLANTEventArgs e);
}
