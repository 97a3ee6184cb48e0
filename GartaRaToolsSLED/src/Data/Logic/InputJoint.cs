namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for InputJoint.
	/// </summary>
	public class InputJoint : Joint
	{
		/// <summary>
		/// An input can only link to a non-input joint; the veto runs on whichever side is asked.
		/// </summary>
		public InputJoint( BasicNode owner ) : base(owner)
		{
			// we make sure that an input joint will not be connect to
			// another input joint

			JointAccepting += new JointAcceptingEventHandler( RejectInputJoints );
		}

		public override int X
		{
			get { return Owner.X; }
		}

		public override int Y
		{
			get { return Owner.Y+Owner.Height/2; }
		}

		/// <summary>
		/// Adds nothing beyond the base behaviour.
		/// </summary>
		public override bool Add( Joint thatJoint )
		{
			return base.Add(thatJoint);
		}

		private void RejectInputJoints( object sender, JointAcceptingEventArgs e )
		{
			if( e.joint is InputJoint )
			{
				e.cancel = true;
				e.CancelReason = "You can't tie an input joint to another input joint";
			}
		}
	}
}
