namespace GartaRa.Tools.SLED.Data.Logic
{
	using System.Drawing;
	using System.Windows.Forms;
	using GartaRa.Common.Utils;
	using GartaRa.Tools.SLED.Dialogs;

	/// <summary>
	/// Summary description for TimeDelayNode.
	/// </summary>
	public class TimeDelayNode : BasicNode
	{

		// Displayed on the node, in seconds
		private int m_iDelayLength = 5; // arbitrary value

		/// <summary>
		/// Default constructor
		/// </summary>
		public TimeDelayNode()
		{
			// The joint and default size are set in the constructor so a new node is usable before
			// any data is loaded.
			AddNewOutputJoint();
			SetDefaultSize();
			PrimaryColor = Color.FromArgb(255 , 0, 0);
		}


		public override bool Validate()
		{
			return base.Validate();
		}

		public int DelayLength
		{
			get
			{
				return m_iDelayLength;
			}
			set
			{
				m_iDelayLength = value;
			}
		}

		public override System.Windows.Forms.Form GetDialog()
		{
			// The form is shared through the main form rather than created per call, so opening it
			// for one node retargets it to that node.
			TimeDelayDlg dlg = MainForm.theForm.TimeDelayDlg;
			dlg.EditObject = this;
			return dlg;
		}

		/// <summary>
		/// 80 by 80 gives a circle when drawn by OnPaint, which fits an ellipse to the bounds.
		/// </summary>
		protected void SetDefaultSize()
		{
			Width = 80;
			Height = 80;
		}
		/// <summary>
		/// Draw the node as an ellipse that fits inside its bounds.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="bSelected"></param>
		/// <param name="bHovering"></param>
		public override void OnPaint(PaintEventArgs e, bool bSelected, bool bHovering)
		{
			DeterminePaintColors(bSelected, bHovering);
			Graphics g = e.Graphics;
			Rectangle r = new Rectangle(Position.X, Position.Y, Size.Width, Size.Height);
			g.FillEllipse(m_FillBrush, r);
			g.DrawEllipse(m_OutlinePen, r);
			DrawText(g);
		}


		/// <summary>
		/// Draw the delay length in the center of the node.
		/// </summary>
		/// <param name="g"></param>
		private void DrawText(Graphics g)
		{
			NodeTextHelper kHelper = new NodeTextHelper(base.Position, base.Size);
			// In the error state the text switches to the highlight text colour so it stays
			// readable against the error fill.
			if (m_bError)
				kHelper.DrawColor = SystemColors.HighlightText;
			kHelper.FontSize = 10;
			kHelper.CenterHorizontal = true;
			kHelper.CenterVertical = true;

			// The number is shown as whole seconds, for example "5 secs" for the default.
			kHelper.DrawText(g, this.DelayLength.ToString()+" secs");
			return;
		}

		#region I/O
		public override void Serialize(System.Xml.XmlNode kParent)
		{
			// The base node data is written first and the delay is added as its own child of the
			// same node.
			base.Serialize(kParent);
			
			XmlHelper.SafeReplaceValue(kParent, DataLabel.DelayLength, this.DelayLength.ToString());
		}

		public override void Unserialize(System.Xml.XmlNode kParent,  GartaRa.Common.Collections.ObjectDepot depot)
		{
			base.Unserialize(kParent, depot);
			
			this.DelayLength = XmlHelper.GetIntValue(kParent, DataLabel.DelayLength);
			return;
		}
		#endregion
		/// <summary>
		/// Inform the user of what this type of logic node does.
		/// </summary>
		/// <returns></returns>
		public override string GetToolTip()
		{
			return "TimeDelayNode: Delays the logic from input block \n to reaching the output block by x number of seconds.";
		}
	} // End of class

} // End of namespace
