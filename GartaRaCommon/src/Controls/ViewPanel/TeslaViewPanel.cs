/*
 * Hosts a 3D view inside a Windows Forms panel and routes its input to a stack of tool modes. Init
 * binds a world, makes it the object to render and creates a camera for it. Each OnPaint then
 * renders RenderObject through the camera's client and lets every mode draw over it. Modes are
 * pushed at index 0, so the newest mode sees events first. Key, mouse-button, wheel, move, drag
 * and double-click events stop at the first mode whose handler returns true, while paint, focus
 * and mouse enter/leave go to every mode. Each mode's Parent is set to this panel before every
 * call into it.
 */
namespace GartaRa.Common.Controls.ViewPanel
{
    using Belief.Math3D;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class TeslaViewPanel : Panel, ToolModeParent
    {
        private Container components;
        private TeslaWorld m_TeslaWorld;
        private TeslaCamera m_kCamera;
        /// <summary>
        /// The object OnPaint renders. Init sets it to the world, and the RenderObject setter can
        /// point it at another property holder.
        /// </summary>
        private IPropertyHolder m_kRenderObject;
        private ArrayList m_kModeList = new ArrayList();

        public TeslaViewPanel()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        public TeslaWorld TeslaWorld
        {
            get { return m_TeslaWorld; }
        }

        public TeslaCamera theCamera
        {
            get { return m_kCamera; }
        }

        /// <summary>
        /// Must run before the panel can render, since theCamera is null until then and OnPaint
        /// skips rendering. The camera starts 5000 units up the Y axis looking down negative Y,
        /// with Z as up and X as right.
        /// </summary>
        public virtual void Init(TeslaWorld world)
        {
            m_TeslaWorld = world;
            m_kRenderObject = world;
            m_kCamera = world.CreateCamera();
            theCamera.Owner = this;
            theCamera.Position = new Vector3D(0f, 5000f, 0f);
            theCamera.Up = Vector3D.ZAxis;
            theCamera.Right = Vector3D.XAxis;
            theCamera.Direction = Vector3D.NegYAxis;
            theCamera.Update();
            // Reads the view matrix back, which labels for a loaded document's objects need
            // before the first paint.
            theCamera.RefreshWorldToScreen();
        }

        public IPropertyHolder RenderObject
        {
            set { m_kRenderObject = value; }
            get { return m_kRenderObject; }
        }

        /// <summary>
        /// Calls HandlePopped on every mode, top first, then empties the list.
        /// </summary>
        public void ClearModeStack()
        {
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                mode.HandlePopped();
            }
            m_kModeList.Clear();
        }

        public void PushMode(ToolMode m)
        {
            m_kModeList.Insert(0, m);
            m.Parent = this;
            m.HandlePushed();
        }

        /// <summary>
        /// Returns null on an empty stack; otherwise removes the top mode before calling its
        /// HandlePopped.
        /// </summary>
        public ToolMode PopMode()
        {
            if (m_kModeList.Count > 0)
            {
                ToolMode ret = m_kModeList[0] as ToolMode;
                m_kModeList.RemoveAt(0);
                ret.Parent = this;
                ret.HandlePopped();
                return ret;
            }
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!base.DesignMode)
            {
                // Rendering comes first, then the world-to-screen mapping is refreshed, so the
                // modes painting after it use the camera state just drawn.
                if (theCamera != null)
                {
                    theCamera.TheClient.Render(m_kRenderObject, theCamera);
                    theCamera.RefreshWorldToScreen();
                }
                foreach (ToolMode mode in m_kModeList)
                {
                    mode.Parent = this;
                    mode.HandlePaint(e);
                }
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Outside design mode the background is never erased, and drawing is left to the render in
        /// OnPaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (base.DesignMode)
            {
                base.OnPaintBackground(e);
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (m_kModeList.Count > 0)
            {
                // A mode's lost-focus handler can change the list. When the count differs after
                // the call, i steps back one so slot i is examined again, which keeps a mode that
                // slid into that slot after a removal from being skipped.
                for (int i = 0; i < m_kModeList.Count; i++)
                {
                    int oldc = m_kModeList.Count;
                    ToolMode kTm = m_kModeList[i] as ToolMode;
                    kTm.Parent = this;
                    kTm.HandleLostFocus();
                    if (oldc != m_kModeList.Count)
                    {
                        i--;
                    }
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (m_kModeList.Count > 0)
            {
                // The same step-back rule as in OnLostFocus applies when a got-focus handler
                // changes the list.
                for (int i = 0; i < m_kModeList.Count; i++)
                {
                    int oldc = m_kModeList.Count;
                    ToolMode kTm = m_kModeList[i] as ToolMode;
                    kTm.Parent = this;
                    kTm.HandleGotFocus();
                    if (oldc != m_kModeList.Count)
                    {
                        i--;
                    }
                }
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                mode.HandleMouseEnter();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                mode.HandleMouseLeave();
            }
        }

        /// <summary>
        /// Modes are walked from the top, and a handler returning true consumes the key so lower
        /// modes never see it.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleKeyDown(e))
                {
                    break;
                }
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleKeyUp(e))
                {
                    break;
                }
            }
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleDragEnter(e))
                {
                    break;
                }
            }
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleDragDrop(e))
                {
                    break;
                }
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleMouseWheel(e))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// True once a nonzero move has been seen since the latest mouse down in this panel.
        /// </summary>
        public bool MouseHasMovedSinceMouseDown
        {
            get { return m_bMouseHasMovedSinceMouseDown; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Taking focus on click lets key events reach this panel and its modes. Clearing the
            // flag makes MouseHasMovedSinceMouseDown reflect only motion after this press.
            base.Focus();
            m_bMouseHasMovedSinceMouseDown = false;

            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleMouseDown(e))
                {
                    break;
                }
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleMouseUp(e))
                {
                    break;
                }
            }
        }

        private bool m_bMouseHasMovedSinceMouseDown = false;
        private Point m_LastPoint;

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The delta is measured from the last seen position; for example, (10,20) then (13,20)
            // gives (3,0). m_LastPoint starts at (0,0), so the first move measures from the panel
            // origin.
            Point kPoint = new Point(e.X, e.Y);
            Point kDelta = new Point(
                kPoint.X - m_LastPoint.X, 
                kPoint.Y - m_LastPoint.Y);

            // Zero-delta moves reach no mode and leave the moved flag alone, but they still update
            // m_LastPoint below.
            if(kDelta.X != 0 || kDelta.Y != 0)
            {
                m_bMouseHasMovedSinceMouseDown = true;
                foreach (ToolMode mode in m_kModeList)
                {
                    mode.Parent = this;
                    if (mode.HandleMouseMove(e, kDelta))
                    {
                        break;
                    }
                }
            }
            m_LastPoint = kPoint;
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            foreach (ToolMode mode in m_kModeList)
            {
                mode.Parent = this;
                if (mode.HandleDoubleClick(e))
                {
                    break;
                }
            }
        }
    }
}
