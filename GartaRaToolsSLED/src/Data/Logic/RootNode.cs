/*
 * Defines the fixed entry node of the mission logic graph. It accepts no input, and its output may
 * only connect to blocking conditional nodes. Both limits are enforced by cancelling
 * JointAccepting events and giving a reason.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED.Data.Logic {
	public class RootNode : BasicNode	{
		
		public RootNode() : base()
		{
			AddNewOutputJoint();
			SetDefaultSize();
			Input.JointAccepting += new JointAcceptingEventHandler(RejectAllNodes);
			// AddNewOutputJoint must run before this line so that Outputs[0] exists here.
			Outputs[0].JointAccepting += new JointAcceptingEventHandler(AcceptOnlyBlockingConditionals);
		}

		public override bool Validate() {
			// Always reports valid, because its connections are already restricted when joints are
			// made.
			return true;
		}

		protected void SetDefaultSize() {
			Width = 40;
			Height = 80;
		}

		public override string GetToolTip() {
			return "RootNode: All logic of a mission flows and begins from this node. " + "\r\n"
				+ " Root nodes may only be connected to Blocking Conditional Nodes";
		}

		void AcceptOnlyBlockingConditionals( object sender, JointAcceptingEventArgs e ) {
			if( !( ( e.joint.Owner is BlockingConditionalNode ) ) ) {
				e.cancel = true;
				e.CancelReason = "Root node's can only accept blocking conditionals as output targets";
			}
		}

		void RejectAllNodes( object sender, JointAcceptingEventArgs e ) {
			e.cancel = true;
			e.CancelReason = "The root node cannot be assigned an input source - the game is it's input source";
		}
	}
}
