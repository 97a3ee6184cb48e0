/*
 * Lets the user drag one corner of the active document's mission bounds across the ground plane.
 * Each mouse move projects the cursor to a ground point through the camera, rewrites the rectangle
 * and refreshes the panel. A left click or loss of focus pops the mode off the parent.
 */
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Controls.Logic;
using GartaRa.Tools.SLED.Data;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// BoundaryEditMode : Handles dragging and setting mission boundary world coords
	/// </summary>
	public class BoundaryEditMode : ToolMode
	{
		/// <summary>
		/// The panel kept as its own type, because RealParent needs its World and camera.
		/// </summary>
		private TeslaViewPanelSLED m_kRealParent = null;
		private BoundaryCorner m_eCorner;

        public enum BoundaryCorner
        {
            TL,
            BR
        }

		public BoundaryEditMode(TeslaViewPanelSLED kParent, BoundaryCorner eCorner)
			: base(kParent)
		{
			m_kRealParent = kParent;
			m_eCorner = eCorner;
		}

		public TeslaViewPanelSLED RealParent
		{
			get{return m_kRealParent;}
		}

		public override bool HandleMouseDown(MouseEventArgs e)
		{
			if(e.Button == System.Windows.Forms.MouseButtons.Left)
			{		
				Parent.PopMode();
				return true;
			}
			return false;
		}

		public override bool HandleMouseMove(MouseEventArgs e, Point Delta)
		{
			GameWorld kWorld = RealParent.World;
			SLEDCamera kCam = RealParent.SLEDCamera;

			if(m_eCorner == BoundaryCorner.TL)
			{
				//move the top left by the amount of the delta
				//get the world location from the screen coords
				Vector3D kPos;
				kCam.GetGroundPoint(e.X, e.Y, out kPos);
				RectangleF rBounds = MainForm.ActiveSLEDDoc.MissionProperties.MissionBounds;
                float fOldY = rBounds.Y;
				float fOldX = rBounds.X;
				
				// Ground z maps to rectangle Y. Growing Width by the X shift keeps the right edge
				// fixed: X 10 and Width 20 with a new x of 4 give Width 26, so the right edge is
				// still 30.
				rBounds.Y = kPos.z;
				rBounds.X = kPos.x;
				rBounds.Width += fOldX - kPos.x;
				rBounds.Height += (fOldY - kPos.z);

				MainForm.ActiveSLEDDoc.MissionProperties.MissionBounds = rBounds;
				RealParent.Refresh();
			}
			else
			{
				//move the bottom right corner
				Vector3D kPos;
				kCam.GetGroundPoint(e.X, e.Y, out kPos);
				RectangleF rBounds = MainForm.ActiveSLEDDoc.MissionProperties.MissionBounds;
				// Top and Left stay put, and only the far edge follows the cursor.
				rBounds.Height = kPos.z - rBounds.Top;
				rBounds.Width = kPos.x - rBounds.Left;				

				MainForm.ActiveSLEDDoc.MissionProperties.MissionBounds = rBounds;
				RealParent.Refresh();
			}
			return true;
		}

		public override void HandleLostFocus()
		{
			Parent.PopMode();
			RealParent.Refresh();
		}		
	}
}
