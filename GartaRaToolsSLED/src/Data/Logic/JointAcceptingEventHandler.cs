using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for JointAcceptingEventHandler.
	/// </summary>
	public delegate void JointAcceptingEventHandler(object source, JointAcceptingEventArgs e);
}
