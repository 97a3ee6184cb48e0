/*
 * Turns mouse and keyboard input in the SLED view panel into camera motion. A middle-button drag
 * with Ctrl held orbits or rotates the camera, and without Ctrl it pans the camera across the
 * ground. The wheel dollies the camera toward or away from a focus point, in steps scaled by
 * distance. Movement keys only set held-key flags and start a 50 ms timer; each tick turns the
 * current flags into one move of m_fMoveSpeed units, and the timer stops itself once no flag is
 * set. The bracket keys change that speed in steps scaled to its power of ten.
 */
using System;

using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common.Controls.ViewPanel;

using Belief.Math3D;

using SLEDCamera = GartaRa.Tools.SLED.Data.SLEDCamera;
using GameWorld = GartaRa.Tools.SLED.Data.GameWorld;

namespace GartaRa.Tools.SLED.Controls
{
	/// Summary description for CameraMode.
	public class CameraMode : ToolMode
	{
		/// <summary>
		/// Enabled by the movement-key handlers and disabled only by FreeMoveTimerCallback.
		/// </summary>
		private System.Windows.Forms.Timer m_kFreeMoveTimer;
		private float m_fMoveSpeed = 10f;

		/// <summary>
		/// Held-key flags: set on key-down, cleared on key-up or when the panel no longer contains
		/// focus.
		/// </summary>
		private bool m_bUp, m_bDown, m_bLeft, m_bRight, m_bForward, m_bBack;
        
        private TeslaViewPanelSLED		m_kRealParent;

		public CameraMode(TeslaViewPanelSLED kParent) : base(kParent) 
		{
            m_kRealParent   = kParent;

			m_kFreeMoveTimer = new System.Windows.Forms.Timer();
			// 50 ms between ticks, so a speed of 10 covers about 200 units per second while a key
			// is held.
			m_kFreeMoveTimer.Interval = 50;
			m_kFreeMoveTimer.Enabled = false;
			m_kFreeMoveTimer.Tick += new EventHandler(FreeMoveTimerCallback);

			m_bUp = m_bDown = m_bBack = m_bForward = m_bRight = m_bLeft = false;
		}

        public TeslaViewPanelSLED RealParent
        {
            get {return m_kRealParent;}
        }

        // -----------------------------------------------------------------------
		public override bool HandleMouseMove(MouseEventArgs e, Point Delta) 
		{
            TeslaViewPanelSLED  kParent = RealParent;
            SLEDCamera			pkCamera = kParent.SLEDCamera;
            GameWorld			pkWorld = kParent.World;

			bool bRet = false;
			if (pkCamera != null) 
			{
				// Only middle-button drags are handled; any other button leaves bRet false so the
				// input counts as unhandled.
				switch (e.Button)
				{
					case MouseButtons.Middle:
					{
						// Drag distance as a fraction of the panel size; dragging across the full
						// width turns the camera by 2π.
						float fDeltaX = (float)Delta.X / kParent.Width;
						float fDeltaY = (float)Delta.Y / kParent.Height;

						if ((Control.ModifierKeys & Keys.Control) == Keys.Control) 
						{
							// While the camera is locked to a plane no rotation happens, though
							// the drag still returns true.
							if (!pkCamera.LockedToPlane)
							{
								// With a selection the camera orbits the axis controller's
								// position; without one it turns in place. Yaw uses the world Y
								// axis, pitch the camera's own Right axis.
								if (pkWorld.SelectedObjects.Count > 0)
								{
									pkCamera.RotateAroundPoint((float)(-2*Math.PI*fDeltaX), Vector3D.YAxis, pkWorld.AxisController.Position);
									pkCamera.RotateAroundPoint((float)(2*Math.PI*fDeltaY), pkCamera.Right, pkWorld.AxisController.Position);
								}
								else
								{
									pkCamera.Rotate((float)(-2*Math.PI*fDeltaX), Vector3D.YAxis);
									pkCamera.Rotate((float)(2*Math.PI*fDeltaY), pkCamera.Right);
								}
								pkCamera.Update();
							}
						}
						else
						{
							Vector3D vStart, vEnd;
							// Pans by projecting the previous and current cursor positions onto
							// the ground; if either projection misses, nothing moves.
							if (pkCamera.GetGroundPoint(e.X-Delta.X, e.Y-Delta.Y, out vStart) &&
								pkCamera.GetGroundPoint(e.X, e.Y, out vEnd))
							{
								Vector3D vDelta;
								vDelta = vEnd - vStart;
								// Height is dropped so the pan stays horizontal, and subtracting
								// the offset keeps the grabbed ground point under the cursor.
								vDelta.y = 0f;
								pkCamera.Position = pkCamera.Position - vDelta;

								// clamp camera position
								Vector3D vPos = pkCamera.Position;
								pkWorld.GetGroundHeight(ref vPos);

								// If the panned camera sits less than 50 units above the ground
								// height at its x/z, it is raised to exactly that height.
								vPos.y += 50f;
								if (pkCamera.Position.y < vPos.y) 
								{
									pkCamera.Position = vPos;
								}

								pkCamera.Update();
							}
						}
						bRet = true;
					}
					break;
				} 
			}

			return (bRet);
		}

	    // -----------------------------------------------------------------------
		public override bool HandleMouseWheel(MouseEventArgs e) 
		{
            TeslaViewPanelSLED  kParent = RealParent;
            SLEDCamera			pkCamera = kParent.SLEDCamera;
            GameWorld			pkWorld = kParent.World;
            if (pkCamera != null)
			{
				// Only the wheel's direction is used: any positive delta becomes 1, zero or
				// negative becomes -1.
				float fDelta = ((float)e.Delta)/120f;
				fDelta = fDelta > 0f ? 1f : -1f;

				Vector3D vCenter;
				// The zoom focus is the axis controller when something is selected, otherwise the
				// ground point along the view direction; with no such point the wheel is consumed
				// without moving.
				if (pkWorld.SelectedObjects.Count > 0) 
				{
					vCenter = pkWorld.AxisController.Position;                        
				}
				else if (!pkWorld.GetGroundPoint(pkCamera.Position, pkCamera.Direction, out vCenter))
				{
					return (true);
				}

				Vector3D vDist = vCenter - pkCamera.Position;

				float dist = vDist.GetMagnitude();
				if (dist < 1f) 
				{
					dist = 1f;
				}
					
				// Step is the power of ten at or below the distance, capped at 1000: dist 350
				// gives step 100 and dist 5000 gives 1000. Distances under 1 count as 1.
				float step = (float)Math.Pow(10, Math.Floor(Math.Log10(dist)));
				if (step > 1000) 
				{
					step = 1000;
				}

				float NewDist = dist + (fDelta * step);

				// When zooming in drops below the current power of ten, the step shrinks tenfold:
				// from dist 120 the new distance would be 20, whose magnitude 10 is under step
				// 100, so step becomes 10 and the new distance 110. At dist 1, NewDist 0 gives m
				// 0, so the camera goes to 0.9.
				if (fDelta < 0f && Math.Abs(NewDist) < dist) 
				{
					float m = (float)Math.Pow(10, Math.Floor(Math.Log10(NewDist)));
					if (m < step)
					{
						step /= 10f;
						NewDist = dist + (fDelta * step);
					}
				}
					
				Vector3D Position = pkCamera.Position;
				// The camera is placed back along its unchanged view direction at the new distance
				// from the focus, so a positive wheel delta moves it away.
				Position = vCenter + (pkCamera.Direction * -NewDist);
				pkCamera.Position = Position;
				pkCamera.Update();
			}

			return (true);
		}

        // -----------------------------------------------------------------------
		public override bool HandleKeyDown(KeyEventArgs e) 
		{
			bool bRet = false;

			// With Alt held the key is not handled here.
			if ((Control.ModifierKeys & Keys.Alt) != 0)
				return false;

			switch (e.KeyCode) 
			{
				// Each movement key only sets its flag and starts the timer; the timer callback
				// does the moving.
				case Keys.A: // RIGHT
					m_bRight = true;
					m_kFreeMoveTimer.Enabled = true;
					bRet = true;
					break;

				case Keys.D: // LEFT
					m_bLeft = true;
					m_kFreeMoveTimer.Enabled = true;
					bRet = true;
					break;

				case Keys.F: // DOWN
					m_bDown = true;
					m_kFreeMoveTimer.Enabled = true;
					bRet = true;
					break;

				case Keys.OemOpenBrackets:
					AdjustMoveSpeed(-1);
					bRet = true;
					break;

				case Keys.OemCloseBrackets:
					AdjustMoveSpeed(1);
					bRet = true;
					break;

				case Keys.W: // FORWARD
					m_bForward = true;
					m_kFreeMoveTimer.Enabled = true;
					bRet = true;
					break;

				case Keys.S: // BACK
					m_bBack = true;
					m_kFreeMoveTimer.Enabled = true;
					bRet = true;
					break;

				case Keys.R: // UP
					m_bUp = true;
					m_kFreeMoveTimer.Enabled = true;
					bRet = true;
					break;
			}

			return (bRet);
		}

        // -----------------------------------------------------------------------
		public override bool HandleKeyUp(KeyEventArgs e) 
		{
			bool bRet = false;

			if ((Control.ModifierKeys & Keys.Alt) != 0)
				return false;

			switch (e.KeyCode) 
			{
				// Key-up only clears the flag; on its next tick the timer sees that no key is held
				// and stops.
				case Keys.A: // RIGHT
					m_bRight = false;
					bRet = true;
					break;

				case Keys.D: // LEFT
					m_bLeft = false;
					bRet = true;
					break;

				case Keys.F: // DOWN
					m_bDown = false;
					bRet = true;
					break;

				case Keys.W: // FORWARD
					m_bForward = false;
					bRet = true;
					break;

				case Keys.S: // BACK
					m_bBack = false;
					bRet = true;
					break;

				case Keys.R: // UP
					m_bUp = false;
					bRet = true;
					break;
			}

			return (bRet);
		}

	/// <summary>
	/// Changes the speed by steps times twice its power of ten: 10 rises to 30, and 30 falls back
	/// to 10. Going down, if the result falls into a lower power of ten the step shrinks tenfold.
	/// So 10 falls to 8 rather than 1, then to 6, 4, 2 and 1. The result never goes below 1.
	/// </summary>
	protected void AdjustMoveSpeed(int steps)
	{
		float step = (float) Math.Pow(10, Math.Floor(Math.Log10(m_fMoveSpeed)));
		float newSpeed = m_fMoveSpeed + (steps * step*2);

		// Clamped before the Log10 below, so the logarithm is never taken of zero or a negative
		// value.
		if (newSpeed < 1f) { newSpeed = 1f; }

		if (newSpeed < m_fMoveSpeed)
		{
			float m = (float) Math.Pow(10, Math.Floor(Math.Log10(newSpeed)));
			if (m < step)
			{
				step /= 10f;
				newSpeed = m_fMoveSpeed + (steps*step*2);
			}
		}

		if (newSpeed < 1f) { newSpeed = 1f; }

		m_fMoveSpeed = newSpeed;
	}

	protected void FreeMoveTimerCallback(Object source, EventArgs e)
	{
        SLEDCamera  pkCamera = RealParent.SLEDCamera;            
        GameWorld   pkWorld = RealParent.World;

		// Without focus no key-up can arrive, so the held-key flags are dropped.
		if (!RealParent.ContainsFocus)
		{
			m_bUp = m_bDown = m_bBack = m_bForward = m_bRight = m_bLeft = false;
		}

		// With no key held the timer disables itself; the next movement key-down restarts it.
		if (!m_bUp && !m_bDown && !m_bForward && !m_bBack && !m_bLeft && !m_bRight)
		{
			m_kFreeMoveTimer.Enabled = false;
			return;
		}

		Vector3D Dir = new Vector3D(0f, 0f, 0f);
		// Up and down follow the world Y axis whatever the camera's orientation.
		if (m_bUp)      { Dir += Vector3D.YAxis; }
		if (m_bDown)    { Dir += Vector3D.NegYAxis; }
        
		// When locked to a plane, forward and back follow the camera's Up vector instead of its
		// view direction.
		if (m_bForward)	
        { 
            if(pkCamera.LockedToPlane)
            {
                Dir += pkCamera.Up; 
            }
            else
            {
                Dir += pkCamera.Direction;
            }
        }
        
        if (m_bBack)
        { 
            if(pkCamera.LockedToPlane)
            {
                Dir += -pkCamera.Up; 
            }
            else
            {
                Dir += -pkCamera.Direction;
            }
        }
        
        if (m_bRight)   { Dir += pkCamera.Right; }
		if (m_bLeft)    { Dir += -pkCamera.Right; }

		// When the component sum is nonzero the direction is scaled to unit length before
		// m_fMoveSpeed is applied.
		if (Dir.x+Dir.y+Dir.z != 0)
		{
			Dir.Normalize();
		}
		
		pkCamera.Position = pkCamera.Position + Dir * m_fMoveSpeed;
		pkCamera.Update();
	}
	}

}
