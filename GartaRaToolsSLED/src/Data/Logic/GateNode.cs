/*
 * A logic-graph node drawn as a yellow D shape labelled "Gate", with one output joint and a gate
 * number that is saved after the base node data. Editing goes through the main form's single
 * shared gate dialog rather than a new dialog each time. The default size is 80 by 80, and the
 * label is drawn centred at 10 point by a helper that is made anew on each paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for GateNode.
	/// </summary>
	public class GateNode : BasicNode
	{
		private	int	m_iGateID = 0;

		public GateNode()
		{
			// we can only have one output joint...

			AddNewOutputJoint();
			SetDefaultSize();
			this.PrimaryColor=System.Drawing.Color.FromArgb( 255, 255, 0 );
		}


		public override bool Validate() {
			return base.Validate();
		}

		public int GateID
		{
			get { return m_iGateID; }
			set { m_iGateID = value; }
		}

		public override System.Windows.Forms.Form GetDialog()
		{
			GateDlg	gate_dialog=MainForm.theForm.GateDlg;
			return gate_dialog;
		}

		protected void SetDefaultSize()
		{
			Width = 80;
			Height = 80;
		}

		public override void OnPaint( PaintEventArgs e, bool bSelected, bool bHovering)
		{
			DeterminePaintColors( bSelected, bHovering );
			Graphics g=e.Graphics;
			Rectangle r = new Rectangle( Position.X, Position.Y, Size.Width, Size.Height );
			GraphicsPath path = new GraphicsPath();
			path.AddLine( r.Left, r.Top, r.Left, r.Bottom );
			// The arc's box is twice as wide and starts one width to the left, so its right half
			// runs from the top-left corner out to the right edge and back. For a box at (10,20)
			// sized 80 by 80, the curve reaches x = 90 at y = 60 before it closes against the
			// left-edge line.
			path.AddArc(r.Left-r.Width, r.Top, r.Width*2, r.Height, 270, 180);
			g.FillPath(m_FillBrush, path);
			g.DrawPath(m_OutlinePen, path);
			DrawText( g );
		}

		private void DrawText(Graphics g)
		{
			NodeTextHelper	text = new NodeTextHelper( Position, Size );

			text.FontSize = 10;
			text.CenterHorizontal = true;
			text.CenterVertical = true;
			text.DrawText(g, "Gate");
		}

		public override void Serialize( XmlNode kParent )
		{
			base.Serialize( kParent );

			XmlHelper.SafeReplaceValue( kParent, DataLabel.GateID, GateID.ToString() );
		}

		public override void Unserialize( XmlNode kParent, ObjectDepot depot )
		{
			base.Unserialize( kParent, depot );
			GateID = XmlHelper.GetIntValue( kParent, DataLabel.GateID );
		}

		public override string GetToolTip()
		{
			return "GateNode: A gate that will execute the \n logic to it's right once per mission.";
		}
	}
}
