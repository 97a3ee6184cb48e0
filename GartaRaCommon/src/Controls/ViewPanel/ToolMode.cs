/*
 * Gives a view panel a pluggable handler for mouse, key, paint and focus events, plus a
 * camera-navigation mode built on it. ToolMode's handlers do nothing and report false, so a
 * subclass overrides only the events it acts on. BasicCameraMode pans or orbits on a middle-button
 * drag, zooms on the wheel, and moves the camera while movement keys are held. Key handlers only
 * set flags and start a timer; the timer callback does the moving. Center is the one point that
 * orbiting, free-view panning and perspective zoom all work around, so it must be kept current for
 * all three to agree.
 */
using System;
using System.Drawing;

using System.Windows.Forms;


using Belief.Math3D;

using GartaRa.Common.Utils;

namespace GartaRa.Common.Controls.ViewPanel
{
    public abstract class ToolMode
    {
        /// <summary>
        /// Null when the parameterless constructor is used; it must then be set through Parent
        /// before any event arrives.
        /// </summary>
        private ToolModeParent m_kParent;

        public ToolMode(ToolModeParent kParent)
        {
            m_kParent = kParent;
        }

        public ToolMode()
        {
            m_kParent = null;
        }

        virtual public ToolModeParent Parent
        {
            get
            {
                return m_kParent;
            }
            set
            {
                m_kParent = value;
            }
        }

        /// <summary>
        /// The bool handlers return whether the event was used; false here means the mode ignored
        /// it.
        /// </summary>
        virtual public bool HandleMouseDown(MouseEventArgs e)
        {
            return false;
        }

        virtual public bool HandleMouseUp(MouseEventArgs e)
        {
            return false;
        }

        virtual public bool HandleMouseMove(MouseEventArgs e, Point Delta)
        {
            return false;
        }

        virtual public bool HandleMouseWheel(MouseEventArgs e)
        {
            return false;
        }

        virtual public bool HandleDoubleClick(System.EventArgs e)
        {
            return false;
        }

        virtual public bool HandleKeyDown(KeyEventArgs e)
        {
            return false;
        }

        virtual public bool HandleKeyUp(KeyEventArgs e)
        {
            return false;
        }

        virtual public bool HandleDragEnter(DragEventArgs e)
        {
            return false;
        }

        virtual public bool HandleDragDrop(DragEventArgs e)
        {
            return false;
        }

        virtual public void HandlePaint(PaintEventArgs e)
        {
            return;
        }

        virtual public void HandleLostFocus()
        {
        }

        virtual public void HandleGotFocus()
        {
        }

        virtual public void HandleMouseEnter()
        {
        }

        virtual public void HandleMouseLeave()
        {
        }

        virtual public void HandlePushed()
        {
        }

        virtual public void HandlePopped()
        {
        }

        /// <summary>
        /// Builds a rectangle with non-negative size from any two opposite corners, e.g. (10,5) and
        /// (4,9) give X 4, Y 5, width 6, height 4.
        /// </summary>
        public static Rectangle RectangleFromPoints(Point p1, Point p2)
        {
            int iX = (p1.X < p2.X) ? p1.X : p2.X;
            int iWidth = Math.Abs(p1.X - p2.X);

            int iY = (p1.Y < p2.Y) ? p1.Y : p2.Y;
            int iHeight = Math.Abs(p1.Y - p2.Y);

            return new Rectangle(iX, iY, iWidth, iHeight);
        }
    }


    public class BasicCameraMode : ToolMode
    {
        public BasicCameraMode(TeslaViewPanel kParent)
            : base(kParent)
        {
            // The 50 ms timer starts disabled; a key press enables it and the callback disables it
            // once no movement key is held.
            m_kFreeMoveTimer = new System.Windows.Forms.Timer();
            m_kFreeMoveTimer.Interval = 50;
            m_kFreeMoveTimer.Enabled = false;
            m_kFreeMoveTimer.Tick += new EventHandler(FreeMoveTimerCallback);

            m_bUp = m_bDown = m_bBack = m_bForward = m_bRight = m_bLeft = false;
        }

        public BasicCameraMode()
        {
            m_kFreeMoveTimer = new System.Windows.Forms.Timer();
            m_kFreeMoveTimer.Interval = 50;
            m_kFreeMoveTimer.Enabled = false;
            m_kFreeMoveTimer.Tick += new EventHandler(FreeMoveTimerCallback);

            m_bUp = m_bDown = m_bBack = m_bForward = m_bRight = m_bLeft = false;
        }

        /// <summary>
        /// A plain cast of Parent: with no parent it is null, and the handlers then throw when they
        /// read theCamera.
        /// </summary>
        public TeslaViewPanel RealParent
        {
            get
            {
                return (TeslaViewPanel)Parent;
            }
        }


        public Vector3D Center
        {
            get
            {
                return m_kCenter;
            }

            set
            {
                m_kCenter = value;
            }
        }

        override public bool HandleMouseMove(MouseEventArgs e, Point Delta)
        {
            TeslaCamera kCamera = RealParent.theCamera;
            TeslaWorld kWorld = RealParent.TeslaWorld;

            bool bHandled = false;
            if (kCamera != null)
            {
                switch (e.Button)
                {
                    case MouseButtons.Middle:
                    {
                        float fDeltaX;
                        float fDeltaY;

                        fDeltaX = (float)Delta.X / (float)RealParent.Width;
                        fDeltaY = (float)Delta.Y / (float)RealParent.Height;

                        // Control plus middle drag orbits around Center: a drag across the full
                        // panel width turns the camera one full turn about world Y, and a
                        // full-height drag one turn about the camera's right axis.
                        if ((System.Windows.Forms.Control.ModifierKeys & Keys.Control) == Keys.Control)
                        {
                            if (!kCamera.LockedToPlane)
                            {
                                kCamera.RotateAroundPoint(-2.0f * (float)Math.PI * fDeltaX, Vector3D.YAxis, Center);
                                kCamera.RotateAroundPoint(2.0f * (float)Math.PI * fDeltaY, kCamera.Right, Center);
                                kCamera.Update();
                            }
                        }
                        else
                        {
                            // Plain middle drag pans over a plane: the axis plane through the
                            // origin for the fixed views, or the plane through Center facing the
                            // camera in the free view.
                            Plane kPlane = Plane.Zero;
                            
                            switch (kCamera.ViewType)
                            {
                                case ViewType.XY:
                                    kPlane = new Plane(Vector3D.ZAxis, Vector3D.Zero);
                                    break;
                                case ViewType.XZ:
                                    kPlane = new Plane(Vector3D.YAxis, Vector3D.Zero);
                                    break;
                                case ViewType.YZ:
                                    kPlane = new Plane(Vector3D.XAxis, Vector3D.Zero);
                                    break;
                                case ViewType.FREE:
                                    kPlane = new Plane(kCamera.Direction, Center);
                                    break;
                            }

                            Vector3D kOrigin;
                            Vector3D kDirection;
                            // The previous and current mouse positions, Delta apart, are cast onto
                            // the plane. GetIntersection uses the whole line through both points,
                            // so the 1000000 length only sets the direction.
                            kCamera.GetCameraRay(e.X - Delta.X, e.Y - Delta.Y, out kOrigin, out kDirection);
                            Vector3D kStart = kPlane.GetIntersection(kOrigin, kOrigin + kDirection * 1000000.0f);
                            kCamera.GetCameraRay(e.X, e.Y, out kOrigin, out kDirection);
                            Vector3D kEnd = kPlane.GetIntersection(kOrigin, kOrigin + kDirection * 1000000.0f);
                            // Moving by start minus end keeps the plane point under the cursor
                            // fixed under it as the mouse moves.
                            kCamera.Position += kStart - kEnd;

                            kCamera.Update();
                        }
                        bHandled = true;
                        break;
                    }
                }
            }

            return bHandled;
        }

        override public bool HandleMouseWheel(MouseEventArgs e)
        {
            TeslaCamera kCamera = RealParent.theCamera;
            TeslaWorld kWorld = RealParent.TeslaWorld;

            if (kCamera != null)
            {
                if (kCamera.ParallelProjection == false)
                {
                    // Only the sign of the wheel delta is used, so each event is a step of exactly
                    // one, out or in.
                    float fIncrement = (float)e.Delta / 120.0f;
                    fIncrement = (fIncrement>0.0f)?1.0f:-1.0f;

                    Vector3D kCenter = Center;
                    Vector3D kAim = kCenter - kCamera.Position;
                    float fMag = kAim.GetMagnitude();

                    if (fMag < 1.0f)
                    {
                        fMag = 1.0f;
                    }

                    // The step is the power of ten at or below the distance to Center, capped at
                    // 1000: 250 gives 100, 50000 gives 1000. Distances under 1 are treated as 1.
                    float fIncrementMag = (float)Math.Pow(10.0f,Math.Floor(Math.Log10(fMag)));
                    if (fIncrementMag > 1000.0f)
                    {
                        fIncrementMag = 1000.0f;
                    }

                    float fNewMag = fMag + fIncrement * fIncrementMag;

                    // When stepping in would drop into a lower decade, the step shrinks tenfold:
                    // 150 with step 100 would give 50, so it becomes 140; 250 gives 150 and keeps
                    // step 100. At 100, log10 of 0 gives a step of 0, so 90 results.
                    if ((fIncrement < 0.0f)&&(Math.Abs(fNewMag) < fMag))
                    {
                        float fNewIncrementMag = (float)Math.Pow(10,Math.Floor(Math.Log10(fNewMag)));
                        if (fNewIncrementMag < fIncrementMag)
                        {
                            fIncrementMag /= 10;
                            fNewMag = fMag + fIncrement * fIncrementMag;
                            
                        }
                    }

                    // at some point, nearing the limit, it stops being the case that 
                    // NewMag = Mag + fIncrementMag.  There seems to be some loss of precision.

                    Vector3D kNewPosition = kCamera.Position;
                    // The camera is put back on the line through Center along its view direction,
                    // at the new distance, whatever its offset from that line was before.
                    kNewPosition = kCenter + kCamera.Direction * (-fNewMag);
                    kCamera.Position = kNewPosition;
                    kCamera.Update();
                }
                else
                {
                    // Parallel projection zooms by resizing the view window instead of moving the
                    // camera.
                    float fIncrement = (float)e.Delta / 120.0f;
                    fIncrement = (fIncrement>0.0f)?1.0f:-1.0f;

                    // don't go below the 1.0f, unless the scroll direction is towards zero
                    if ( (kCamera.ViewWindow.x < 1.0f) || (((kCamera.ViewWindow.x + fIncrement) < 1.0f)) )
                    {
                        // Below width 1 the step is a tenth: 1.5 zooming in gives 1.4 rather than
                        // 0.5. Width never falls under 0.1, and height stays 0.75 of width.
                        fIncrement *= 0.1f;
                    }

                    float fNewSize = kCamera.ViewWindow.x + fIncrement;

                    fNewSize = (fNewSize<0.1f)?0.1f:fNewSize;
                    kCamera.ViewWindow = new Vector2D(fNewSize, fNewSize*0.75f);
                    
                    kCamera.Update();
                }
            }

            return true;
        }


        override public bool HandleKeyDown(KeyEventArgs e)
        {
            bool bHandled = false;

            switch (e.KeyCode)
            {
            // Each movement key sets its held flag and wakes the timer; the same flag is cleared
            // by key-up.
            case System.Windows.Forms.Keys.W:     m_bForward = true; m_kFreeMoveTimer.Enabled = true; bHandled = true; break;
            case System.Windows.Forms.Keys.F:     m_bDown = true; m_kFreeMoveTimer.Enabled = true;	bHandled = true; break;
            case System.Windows.Forms.Keys.D:     m_bLeft = true; m_kFreeMoveTimer.Enabled = true;	bHandled = true; break;
            case System.Windows.Forms.Keys.A:     m_bRight = true; m_kFreeMoveTimer.Enabled = true;	bHandled = true; break;
            case System.Windows.Forms.Keys.S:     m_bBack = true; m_kFreeMoveTimer.Enabled = true; bHandled = true; break;
            case System.Windows.Forms.Keys.R:     m_bUp = true; m_kFreeMoveTimer.Enabled = true; bHandled = true; break;

            // The bracket keys change the free-move speed by one step either way without starting
            // the timer.
            case System.Windows.Forms.Keys.OemCloseBrackets:   AdjustMoveSpeed(1);  bHandled = true; break;
            case System.Windows.Forms.Keys.OemOpenBrackets:      AdjustMoveSpeed(-1);   bHandled = true; break;
            }
            return bHandled;
        }

        override public bool HandleKeyUp(KeyEventArgs e)
        {
            bool bHandled = false;

            switch (e.KeyCode)
            {
            case System.Windows.Forms.Keys.W:     m_bForward = false; bHandled = true; break;
            case System.Windows.Forms.Keys.F:     m_bDown = false;	bHandled = true; break;
            case System.Windows.Forms.Keys.D:     m_bLeft = false;	bHandled = true; break;
            case System.Windows.Forms.Keys.A:     m_bRight = false;	bHandled = true; break;
            case System.Windows.Forms.Keys.S:     m_bBack = false; bHandled = true; break;
            case System.Windows.Forms.Keys.R:     m_bUp = false; bHandled = true; break;
            }
            return bHandled;
        }


        protected void AdjustMoveSpeed(int steps)
        {
            // Steps are twice the power of ten at or below the current speed: speed 10 plus one
            // step gives 30, and 30 minus one step gives 10.
            float fIncrementMag = (float)Math.Pow(10.0f,Math.Floor(Math.Log10(m_fMoveSpeed)));
            float fNewMag = m_fMoveSpeed + steps * fIncrementMag * 2.0f;

            if (fNewMag < 1.0f)
            {
                fNewMag = 1.0f;
            }

            // this code checks to see if we must move between 10-scale increments.
            if (fNewMag < m_fMoveSpeed)
            {
                float fNewIncrementMag = (float)Math.Pow(10,Math.Floor(Math.Log10(fNewMag)));
                if (fNewIncrementMag < fIncrementMag)
                {
                    fIncrementMag /= 10;
                    fNewMag = m_fMoveSpeed + steps * fIncrementMag * 2.0f;
                }
            }

            // Speed never falls below 1.
            if (fNewMag < 1.0f)
            {
                fNewMag = 1.0f;
            }

            m_fMoveSpeed = fNewMag;

        }


        protected void FreeMoveTimerCallback( object source, EventArgs e )
        {
            TeslaCamera kCamera = RealParent.theCamera;
            TeslaWorld kWorld = RealParent.TeslaWorld;

            // Without focus no key-up can arrive, so the held-key flags are dropped.
            if (!RealParent.ContainsFocus)
            {
                m_bUp = m_bDown = m_bBack = m_bForward = m_bRight = m_bLeft = false;
            }

            // No flag held means nothing to move, so the timer stops itself until the next key
            // press.
            if (!(m_bUp || m_bDown || m_bForward || m_bBack || m_bLeft || m_bRight ))
            {
                m_kFreeMoveTimer.Enabled = false;
                return;
            }
                
            Vector3D kTranslate = new Vector3D(0.0f,0.0f,0.0f);
            if (m_bUp)	    {  kTranslate += Vector3D.YAxis; }
            if (m_bDown)	{  kTranslate += Vector3D.NegYAxis; }
            // A camera locked to a plane moves along its up vector for forward and back, not along
            // its view direction.
            if (m_bForward)	{  if (kCamera.LockedToPlane) { kTranslate += kCamera.Up; } else { kTranslate += kCamera.Direction; } }
            if (m_bBack)	{  if (kCamera.LockedToPlane) { kTranslate += -kCamera.Up; } else { kTranslate += -kCamera.Direction; } }
            if (m_bRight)	{  kTranslate += kCamera.Right; }
            if (m_bLeft)	{  kTranslate += -kCamera.Right; }
                
            // Held flags are summed and then made unit length, so several keys at once move no
            // faster than one.
            if (kTranslate.x + kTranslate.y + kTranslate.z != 0.0f)
            {
                kTranslate.Normalize();
            }

            // One step of m_fMoveSpeed per tick; at 50 ms ticks, speed 10 gives about 200 units a
            // second.
            kCamera.Position += kTranslate * m_fMoveSpeed;
            kCamera.Update();
        }

        

        /// <summary>
        /// Distance per timer tick while a movement key is held; AdjustMoveSpeed keeps it at 1 or
        /// more.
        /// </summary>
        private float m_fMoveSpeed = 10.0f;

        private System.Windows.Forms.Timer m_kFreeMoveTimer;
        private bool m_bUp;
        private bool m_bDown;
        private bool m_bLeft;
        private bool m_bRight;
        private bool m_bForward;
        private bool m_bBack;

        /// <summary>
        /// The pivot for orbiting, the plane point for free-view panning and the target for
        /// perspective zoom.
        /// </summary>
        private Vector3D m_kCenter = Vector3D.Zero;
    };
}
