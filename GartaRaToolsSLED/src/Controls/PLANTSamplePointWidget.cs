/*
 * A 10 by 10 view panel widget bound to one PLANTSamplePoint, whose Position reads and writes the
 * sample's position directly, so moving the widget moves the sample. It paints a square outline
 * for ordinary samples and a filled square for the root sample. It is yellow when selected and red
 * otherwise.
 */
using System.Drawing;
using Belief.Math3D;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	public class PLANTSamplePointWidget : TeslaViewPanelWidget
	{
		private PLANTSamplePoint m_kSample = null;

		public PLANTSamplePointWidget( PLANTSamplePoint p )
		{
			m_kSample = p;

			Size = new Size( 10, 10 );
		}

		public override void Paint( TeslaCamera c, Graphics g )
		{
			if ( !Sample.IsRootSample )
			{
				Pen kPen = Selected ? Pens.Yellow : Pens.Red;

				// Draw a square where this thing bounds.
				g.DrawRectangle( kPen, GetBounds( c ) );
			}
			else
			{
				Brush kBrush = Selected ? Brushes.Yellow : Brushes.Red;
				g.FillRectangle( kBrush, GetBounds( c ) );
			}
		}

		public override Vector3D Position
		{
			get { return Sample.Position; }
			set { Sample.Position = value; }
		}

		public PLANTSamplePoint Sample
		{
			get {	return m_kSample;		}
			set {	m_kSample = value;	}
		}
	}
}
