/*
 * Defines the node that opens a grouped logic sequence, drawn as a magenta shape with its priority
 * number centred inside. Priority and SequenceID are saved after the base node data. Editing goes
 * through one shared SequenceStartDlg owned by the main form.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data.Logic {
	public class SequenceStartNode : BasicNode {

		public SequenceStartNode() : base() {
      		AddNewOutputJoint();
			SetDefaultSize();
			PrimaryColor = Color.FromArgb(255,0,255);
		}

		public SequenceStartNode Clone() {
			// The copy gets a fresh output joint and the default size and colour. It takes Closed,
			// SequenceDepth and SequenceState from this node.
			SequenceStartNode node = new SequenceStartNode();
			node.Closed = Closed;
			node.SequenceDepth = SequenceDepth;
			node.SequenceState = SequenceState;
			return node;
		}

		public override bool Validate() {
			return base.Validate();
		}

		int m_iPriority = 0;
		public int Priority {
			get {
				return m_iPriority;
			}
			set {
				m_iPriority = value;
			}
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

		bool m_bClosed = false;
		public bool Closed {
			get {
				return m_bClosed;
			}
			set {
				m_bClosed = value;
			}
		}

		public override Form GetDialog() {
			// The same dialog instance is handed out each time and rebound to this node, so it
			// edits whichever node asked last.
			SequenceStartDlg dlg = MainForm.theForm.SequenceStartDlg;
			dlg.EditObject = this;
			return dlg;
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
			// This mirrors the end node's shape. For a 40 by 80 node at (100,50), the line runs
			// down x=140 and the ellipse box spans x 100 to 180. The sweep from 90 degrees curves
			// from (140,130) through (100,90) back to (140,50), bulging left.
			path.AddLine( bounds.Right, bounds.Top, bounds.Right, bounds.Bottom );
			path.AddArc( bounds.Left, bounds.Top, Size.Width*2, Size.Height, 
				90, 180 );
			g.FillPath( m_FillBrush, path );
			g.DrawPath( m_OutlinePen, path );

			// draw the text
			DrawText(g);
		}

		private void DrawText(Graphics g) {
			NodeTextHelper textHelper = new NodeTextHelper(Position, Size);
			// A node in error draws its number in the highlight text colour.
			if (m_bError)
			{
				textHelper.DrawColor = SystemColors.HighlightText;
			}
			textHelper.FontSize = 10;
			textHelper.CenterHorizontal = true;
			textHelper.CenterVertical = true;
			textHelper.DrawText(g, Priority.ToString());
		}

		#region serialization
		public override void Serialize(XmlNode kParent) {
			base.Serialize (kParent);
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Priority, Priority.ToString() );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.SequenceID, SequenceID.ToString() );
		}

		public override void Unserialize(XmlNode kParent, ObjectDepot depot) {
			base.Unserialize (kParent, depot);
			Priority = XmlHelper.GetIntValue( kParent, DataLabel.Priority );
			SequenceID = XmlHelper.GetIntValue( kParent, DataLabel.SequenceID );
		}

		#region ToolTip Info

		public override string GetToolTip() {
			return "SequenceStartNode: Begins a sequence of logic that is grouped together \n " 
				+ "and assigned a priority. (the lower the number the higher priority)";
		}
		#endregion
		#endregion
	}
}
