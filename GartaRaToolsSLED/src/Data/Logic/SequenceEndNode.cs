/*
 * Draws and stores the node that closes a logic sequence: a magenta D shape, 40 by 80, with one
 * output joint and no edit dialog. It saves a SequenceID integer after the base node data.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED.Data.Logic {
	public class SequenceEndNode : BasicNode {

		public SequenceEndNode() : base() {
      		AddNewOutputJoint();
			SetDefaultSize();
			PrimaryColor = Color.FromArgb(255,0,255);
		}

		public override bool Validate() {
			return base.Validate();
		}

		int m_iSequenceID = 0;
		public int SequenceID {
			get {
				return m_iSequenceID;
			}
			set {
				m_iSequenceID = value;
			}
		}

		public override Form GetDialog() {
			// Returning null means this node has no editing dialog.
			return null;
		}

		protected void SetDefaultSize() {
			Width = 40;
			Height = 80;
		}

		public override void OnPaint( PaintEventArgs e, bool bSelected, bool bHovering ) {
			DeterminePaintColors( bSelected, bHovering );

			Graphics g = e.Graphics;
			Rectangle bounds = new Rectangle( Position.X, Position.Y, Size.Width, Size.Height );
			GraphicsPath path = new GraphicsPath();
			// The path is a flat left edge plus the right half of an ellipse. For Width 40, height
			// 80 at (100,50), the line runs up x=100, the ellipse box spans x 60 to 140, and the
			// 180 degree sweep from 270 curves from (100,50) out to (140,90) and back to
			// (100,130).
			path.AddLine( bounds.Left, bounds.Bottom, bounds.Left, bounds.Top );
			path.AddArc( bounds.Left-Width, bounds.Top, Size.Width*2, Size.Height, 
				270, 180 );
			g.FillPath( m_FillBrush, path );
			g.DrawPath( m_OutlinePen, path );
		}
		

		#region serialization
		public override void Serialize(XmlNode kParent) {
			base.Serialize (kParent);
			XmlHelper.SafeReplaceValue( kParent, DataLabel.SequenceID, SequenceID.ToString() );
		}

		public override void Unserialize(XmlNode kParent, ObjectDepot depot) {
			base.Unserialize (kParent, depot);
			SequenceID = XmlHelper.GetIntValue( kParent, DataLabel.SequenceID );
		}

		#region ToolTip Info

		public override string GetToolTip() {
			return "SequenceEndNode: Ends the sequence start node." + " \n "
				+ "All sequence start nodes must have this node at the end of the logic flow.";
		}
		#endregion

		#endregion
	}
}
