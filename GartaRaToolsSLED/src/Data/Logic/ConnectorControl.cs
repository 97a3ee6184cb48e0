/*
 * Draws a joint as a half-transparent gray circle centred on the joint's X and Y, and counts a
 * point as a hit inside its square bounding box. The size starts at 16 by 16 and can be changed
 * through Width and Height. Moving and activating do nothing. Selection passes to the owning
 * NodeControl.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Controls;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Control drawn as a circle at the position of a joint.
	/// </summary>
	public class ConnectorControl : BasicControl
	{
		Joint m_Joint;
		NodeControl m_NodeControl;
		Size m_Size = Size.Empty;

		public ConnectorControl( ControlManager manager ) : base( manager )
		{
			m_Size.Height = 16;
			m_Size.Width = 16;
		}

		public Joint Joint
		{
			set
			{
				m_Joint = value;
			}
			get
			{
				return m_Joint;
			}
		}

		public NodeControl NodeControl
		{
			set
			{
				m_NodeControl = value;
			}
			get
			{
				return m_NodeControl;
			}
		}

		public override int GetPointProximity( Point point )
		{
			// The box is centred on the joint. With the 16 by 16 default and a joint at (100, 50),
			// the box starts at (92, 42), so x runs from 92 to 107 and y from 42 to 57. Corners of
			// the box outside the drawn circle still count as hits.
			Rectangle rect = new Rectangle( m_Joint.X - Width/2, m_Joint.Y - Height/2, Width, Height );

			if( rect.Contains( point ) )
			{
				return 1;
			}

			return 0;
		}

		public override void OnMove( int dX, int dY )
		{
		}

		public override void OnActivate()
		{
		}

		public override BasicControl GetParentSelectableControl()
		{
			return m_NodeControl;
		}

		public override void OnPaint( PaintEventArgs e )
		{
			Graphics g = e.Graphics;

			Pen pen = new Pen( Color.Gray );
			// Alpha 128 of 255 lets the lines under the circle show through.
			Brush solidBrush = new SolidBrush( Color.FromArgb( 128, Color.LightGray ) );

			// The fill and the outline use the same box as the hit test.
			g.FillEllipse( solidBrush, m_Joint.X - m_Size.Width / 2, m_Joint.Y - m_Size.Height / 2, m_Size.Width, m_Size.Height );
			g.DrawEllipse( pen, m_Joint.X - m_Size.Width / 2, m_Joint.Y - m_Size.Height / 2, m_Size.Width, m_Size.Height );
		}

		public int Width
		{
			get{ return m_Size.Width; }
			set{ m_Size.Width = value; }
		}

		public int Height
		{
			get{ return m_Size.Height; }
			set{ m_Size.Height = value; }
		}
	}
}
