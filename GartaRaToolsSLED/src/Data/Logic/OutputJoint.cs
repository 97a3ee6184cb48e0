/*
 * An output joint whose connection point follows its dock side on the owner node, and which
 * refuses another output joint. Joint.Add asks both sides to accept, so two output joints never
 * link.
 */
using System;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for OutputJoint.
	/// </summary>
	public class OutputJoint : Joint
	{
		private int m_Index;

		public OutputJoint( BasicNode owner ) : base(owner)
		{
			// we make sure that an output joint will not be connect to
			// another output joint

			JointAccepting += new JointAcceptingEventHandler( RejectOutputJoints );
		}

		public int Index
		{
			set	{	m_Index = value; }
			get	{	return m_Index;	}
		}

		public override int X
		{
			get 
			{
				if( DockState == Dock.Left )
				{
					return Owner.X; 
				}
				else if( DockState == Dock.Right )
				{
					return Owner.X + Owner.Width; 
				}
				else
				{
					// Top and Bottom docks sit at the horizontal middle. With Owner.X at 10 and a
					// width of 81, integer division gives 50.
					return Owner.X + Owner.Width/2; 
				}
			}
		}

		public override int Y
		{
			get 
			{
				if( DockState == Dock.Top )
				{
					return Owner.Y; 
				}
				else if( DockState == Dock.Bottom )
				{
					return Owner.Y + Owner.Height; 
				}
				else
				{
					// Left and Right docks sit at the vertical middle of the owner.
					return Owner.Y + Owner.Height/2; 
				}
			}
		}

		private void RejectOutputJoints( object sender, JointAcceptingEventArgs e )
		{
			if( e.joint is OutputJoint )
			{
				e.cancel = true;
				e.CancelReason = "You can't tie an output joint to another output joint";
			}
		}
	}
}
