/*
 * Base for items drawn over a view panel at a 3D position and hit-tested in screen space through a
 * camera. Selection is shared by every widget through one static list, which the Selected setter
 * keeps in step with each widget's own flag. The mouse handlers implement click selection: press
 * selects only this widget unless Ctrl is held or it is already selected, the first move with the
 * left button down adds it, and a release without movement toggles it under Ctrl or else makes it
 * the only selection.
 */
namespace GartaRa.Common.Controls.ViewPanel
{
    using Belief.Math3D;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    public abstract class TeslaViewPanelWidget
    {
        private TeslaViewPanel m_kRealParent;
        private Vector3D m_kPosition;
        private Size m_kSize;
        private bool m_bSelected;
        /// <summary>
        /// One list shared by all instances, whichever panel or world they belong to.
        /// </summary>
        private static ArrayList ms_kSelectedList;

        public abstract void Paint(TeslaCamera c, Graphics g);

        static TeslaViewPanelWidget()
        {
            ms_kSelectedList = new ArrayList();
        }

        public TeslaViewPanelWidget()
        {
            m_kPosition = Vector3D.Zero;
            m_kSize = Size.Empty;
        }

        public TeslaViewPanel RealParent
        {
            set { m_kRealParent = value; }
            get { return m_kRealParent; }
        }

        public static IList SelectedList
        {
            get { return ms_kSelectedList; }
        }

        public virtual Vector3D Position
        {
            set { m_kPosition = value; }
            get { return m_kPosition; }
        }

        public virtual bool TestHit(TeslaCamera c, Point p)
        {
            return GetBounds(c).Contains(p);
        }

        public Rectangle GetBounds(TeslaCamera c)
        {
            Point kSPos = c.WorldToScreenPoint(Position);
            Rectangle ret = new Rectangle(kSPos, Size);
            // Centres the rectangle on the projected point; halves use integer division, so a
            // 5-pixel width at screen x 100 spans 98 to 103.
            ret.Offset(Size.Width / -2, Size.Height / -2);
            return ret;
        }

        public Point GetCenter(TeslaCamera c)
        {
            return c.WorldToScreenPoint(Position);
        }

        public virtual Size Size
        {
            set { m_kSize = value; }
            get { return m_kSize; }
        }

        public static void UnselectAll()
        {
            // Iterates a copy because clearing Selected removes the widget from the list, and an
            // ArrayList changed during foreach throws.
            ArrayList kTmp = (ArrayList)ms_kSelectedList.Clone();
            foreach (TeslaViewPanelWidget kWidget in kTmp)
            {
                kWidget.Selected = false;
            }
            ms_kSelectedList.Clear();
        }

        private bool m_bHandleSelection = true;
        public bool HandleSelection
        {
            set { m_bHandleSelection = value; }
            get { return m_bHandleSelection; }
        }

        private bool m_bMouseHasMoved = false;

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            m_bMouseHasMoved = false;
            // Modifier keys are read from the keyboard state at call time, not from the event
            // arguments.
            if (m_bHandleSelection && !Selected && ((Control.ModifierKeys & Keys.Control) == 0))
            {
                UnselectAll();
                Selected = true;
            }
        }

        public virtual void OnMouseMove(MouseEventArgs e, Point delta)
        {
            if (!m_bMouseHasMoved)
            {
                m_bMouseHasMoved = true;
                if (m_bHandleSelection && Control.MouseButtons == MouseButtons.Left)
                {
                    Selected = true;
                }
            }
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            if (m_bHandleSelection && !m_bMouseHasMoved)
            {
                if ((Control.ModifierKeys & Keys.Control) > 0)
                {
                    Selected = !Selected;
                }
                else
                {
                    UnselectAll();
                    Selected = true;
                }
            }
        }

        public virtual bool Selected
        {
            set
            {
                m_bSelected = value;
                // Adds only when absent, so selecting twice leaves one entry; deselecting removes
                // it whether or not it was present.
                if (m_bSelected && !ms_kSelectedList.Contains(this))
                {
                    ms_kSelectedList.Add(this);
                }
                else if (!m_bSelected)
                {
                    ms_kSelectedList.Remove(this);
                }
            }
            get { return m_bSelected; }
        }
    }
}
