using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary> Generic control that represents a line between two objects. </summary>
	public class LineControl : BasicControl
	{
		/// <summary> Constructor </summary>
		public LineControl( ControlManager manager ) : base ( manager )
		{
		}

		#region Public Properties

		/// <summary> The joint the link starts from (start point). </summary>
		public OutputJoint FromJoint
		{
			get { return m_FromJoint; }
			set { m_FromJoint = value; }
		}

		public InputJoint ToJoint
		{
			get { return m_ToJoint; }
			set { m_ToJoint = value; }
		}

		[ Flags ]
		public enum HighlightState
		{
			None = 0,
			ValidSequence = 1,
			InvalidSequence = 2
		}
		public HighlightState Highlight
		{
			get { return m_eHighlight; }
			set { m_eHighlight = value; }
		}

		#endregion

		/// <summary> Determine if a point is near this control. </summary>
		/// <remarks> Used as part of picking, to determine if an object was "clicked on". </remarks>
		/// <param name="point"> Point to test </param>
		/// <returns>How near the point is to the control. 0 = point not close, 1 = point close</returns>
		public override int GetPointProximity( Point point )
		{
			PointF pt0 = new PointF( FromJoint.X, FromJoint.Y );
			PointF pt1 = new PointF( ToJoint.X, ToJoint.Y );
			PointF pt2 = new PointF( point.X, point.Y );

			// Cheap bounding box check with 1 pixel slack before the exact distance test.
			if( ( pt2.X >= pt0.X - 1 && pt2.X <= pt1.X + 1 ) || ( pt2.X >= pt1.X - 1 && pt2.X <= pt0.X + 1 ) )
			{
				if( ( pt2.Y >= pt0.Y - 1 && pt2.Y <= pt1.Y + 1 ) || ( pt2.Y >= pt1.Y - 1 && pt2.Y <= pt0.Y + 1 ) )
				{
					//Find the closest point on the line (xproj, yproj)
					float t = ( ( ( pt2.X - pt0.X ) * ( pt1.X - pt0.X ) ) + ( ( pt2.Y - pt0.Y ) * ( pt1.Y - pt0.Y ) ) )
						/ ( ( ( pt1.X - pt0.X ) * ( pt1.X - pt0.X ) ) + ( ( pt1.Y - pt0.Y ) * ( pt1.Y - pt0.Y ) ) );

					PointF ptProj = new PointF( pt0.X + ( t * ( pt1.X - pt0.X ) ),
						pt0.Y + ( t * ( pt1.Y - pt0.Y ) ) );

					float fDist = ( ( pt2.X - ptProj.X ) * ( pt2.X - ptProj.X ) ) + ( ( pt2.Y - ptProj.Y ) * ( pt2.Y - ptProj.Y ) );
					// A squared distance under 25 means the point lies within 5 pixels of the
					// line.
					if( fDist < 25 )
					{
						return 1;
					}
				}
			}
			return 0;
		}

		public override void OnMove(int dX, int dY)
		{

		}

		public override void OnActivate()
		{

		}

		/// <summary> Return owning control.  For a selectable control, this will be itself. </summary>
		/// <returns> Owning control. </returns>
		public override BasicControl GetParentSelectableControl()
		{
			return this;
		}

		/// <summary> Update and draw image. </summary>
		public override void OnPaint( PaintEventArgs e )
		{
			// Draw to e.Graphics here.
			Graphics g = e.Graphics;

			Pen pen = new Pen( Color.Black );
			// Magenta 3 px when both ends are in a valid sequence; red 4 px wins when either end
			// is invalid.
			if ( FromJoint.Owner.SequenceState == GartaRa.Tools.SLED.Data.Logic.BasicNode.SequenceStates.ValidSequence && ToJoint.Owner.SequenceState == GartaRa.Tools.SLED.Data.Logic.BasicNode.SequenceStates.ValidSequence )
			{
				pen.Color = Color.FromArgb( 216, 64, 216 );
				pen.Width = 3;
			}

			if( FromJoint.Owner.SequenceState == GartaRa.Tools.SLED.Data.Logic.BasicNode.SequenceStates.InvalidSequence ||
				ToJoint.Owner.SequenceState == GartaRa.Tools.SLED.Data.Logic.BasicNode.SequenceStates.InvalidSequence )
			{
				pen.Color = Color.Red;
				pen.Width = 4;
			}

			if( Hovering )
			{
				// Hovering widens whichever pen was picked by 2 px.
				pen.Width += 2;
			}

			if( Selected )
			{
				// Selection changes only the colour, so the width still shows the sequence state.
				pen.Color = Color.Green;
			}

			g.DrawLine( pen, m_FromJoint.X, m_FromJoint.Y, m_ToJoint.X, m_ToJoint.Y );
		}

		private OutputJoint m_FromJoint;
		private InputJoint m_ToJoint;
		private HighlightState m_eHighlight = HighlightState.None;
	}
}
