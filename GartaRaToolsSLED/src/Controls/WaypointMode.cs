/*
 * Short-lived tool mode, pushed from the placement menu, that links the selected object to the
 * next object the user left-clicks, as its Next or its Previous. While active it draws a line from
 * the cursor to the selected object and repaints on every move with no button held. A left click
 * that makes a link, Escape, or losing focus pops the mode; a click that fails to link repaints
 * and keeps the mode active for another try.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED;

namespace GartaRa.Tools.SLED.Controls
{
	public class WaypointMode : ToolMode
	{
		TeslaViewPanelSLED m_kRealParent;
        WaypointAddMode m_eWaypointAddMode;

		public WaypointMode(TeslaViewPanelSLED kParent, WaypointAddMode eMode) : base(kParent)
		{
			m_kRealParent = kParent;
			m_eWaypointAddMode = eMode;
		}

		public TeslaViewPanelSLED RealParent
		{
			get{ return m_kRealParent; 	   }
		}

        public override bool HandleMouseDown(MouseEventArgs e)
        {
            // Buttons other than left are not handled here.
            if(e.Button == MouseButtons.Left)
            {
				if(ConnectCurrentWaypointToSelection())
				{
					Parent.PopMode();
				}
				RealParent.Refresh();
                return true;
            }

            return false;
        }

		public override bool HandleMouseMove(System.Windows.Forms.MouseEventArgs e, Point Delta)
        {
            if(e.Button == MouseButtons.None)
            {
                // Redraw the line
                RealParent.Refresh();
                return true;
            }

            return false;
        }

		public  override bool HandleKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == System.Windows.Forms.Keys.Escape)
			{
				Parent.PopMode();
				RealParent.Refresh();
				return true;
			}

			return false;
		}

  		public override void HandleLostFocus()
		{
			Parent.PopMode();
			RealParent.Refresh();
		}

		public override void HandlePaint (PaintEventArgs e)
		{
            // Draw a connecting line between us and the moused-over object
            Pen red;

            if(m_eWaypointAddMode == WaypointAddMode.NEXT)
            {
                // The line is green for NEXT and red for PREVIOUS.
                red = new Pen(Color.Green, 1);
            }
            else
            {
                red = new Pen(Color.Red, 1);
            }

			// The line runs from the cursor in client coordinates to the screen point of
			// CurrentSelectedObject.
			e.Graphics.DrawLine(red, RealParent.PointToClient(Control.MousePosition), RealParent.SLEDCamera.GetObjectScreenPoint(RealParent.World.CurrentSelectedObject, false));
		}

        private bool ConnectCurrentWaypointToSelection()
        {
            bool bConnectionMade = false;

            // Get the current object
            GameObject pickObj = RealParent.GetPickObject();
            if(pickObj != null)
            {
                // Both objects must be LinkableGameObject and share the same LinkingTrait; any
                // other click returns false with no message.
                if(pickObj is LinkableGameObject && RealParent.World.CurrentSelectedObject is LinkableGameObject)
                {
                    //Ok, this is the first part, we found a good waypoint.
                    LinkableGameObject currentWP = (LinkableGameObject)RealParent.World.CurrentSelectedObject;
                    LinkableGameObject newWP = (LinkableGameObject)pickObj;

                    if(currentWP.LinkingTrait == newWP.LinkingTrait)
                    {
                        if(m_eWaypointAddMode == WaypointAddMode.NEXT)
                        {
                            bConnectionMade = ConnectObjectToNext(currentWP, newWP);
                        }
                        else
                        {
                            bConnectionMade = ConnectObjectToPrevious(currentWP, newWP);
                        }
                    }
                }
            }

            RealParent.Refresh();

            return bConnectionMade;
        }

        /// <summary>
        /// Refuses, with a message, when the target already has a Previous; only Current.Next is
        /// assigned here.
        /// </summary>
        private bool ConnectObjectToNext(LinkableGameObject Current, LinkableGameObject Next)
        {
            bool retVal = true;

            if (Next.Previous == null)
            {
                Current.Next = Next;
            }
            else
            {
                //Error Message
                retVal = false;
                MessageBox.Show("Selected object already has a 'Previous' connection!", "Object Add Error");
            }
            return retVal;
        }

        /// <summary>
        /// Mirror of ConnectObjectToNext: refuses when the target already has a Next, and otherwise
        /// assigns only Current.Previous.
        /// </summary>
        private bool ConnectObjectToPrevious(LinkableGameObject Current, LinkableGameObject Previous)
        {
            bool retVal = true;

            if(Previous.Next == null)
            {
                Current.Previous = Previous;
            }
            else
            {
                //Error Message
                retVal = false;
                MessageBox.Show("Selected object already has a 'Next' connection!", "Object Add Error");
            }
            return retVal;
        }

		/// <summary>
		/// Chooses which link a click creates and which colour the guide line uses.
		/// </summary>
		public enum WaypointAddMode
		{
			NEXT = 0,
			PREVIOUS = 1
		}
	}
}
