/*
 * Carries the joint offered for connection. A handler refuses it by setting cancel, which starts
 * false, and giving a reason.
 */
using System;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for JointAcceptingEventArgs.
	/// </summary>
	public class JointAcceptingEventArgs : EventArgs
	{
		public	Joint	joint;
		public	bool	cancel;
		public	string	CancelReason="";

		public JointAcceptingEventArgs( Joint theJoint )
		{
			joint = theJoint;
		}
	}
}
