/*
 * Tool mode that lets the user hover, click and drag-select widgets of the panel's world, limited
 * to the WidgetFilter type when one is set. Mouse moves pick the widget under the cursor, unless a
 * drag or focus lock is active, and forward events to it; during a drag they reselect widgets by
 * rectangle. Mouse up forwards to the current widget, releases the focus lock and ends any drag,
 * and painting draws every widget and then the dashed drag rectangle.
 */
namespace GartaRa.Common.Controls.ViewPanel
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;

    public class WidgetMode : ToolMode
    {
        protected TeslaViewPanelWidget m_kCurrentWidget = null;
        /// <summary>
        /// While set, hovering no longer changes the current widget, so events keep going to it;
        /// mouse up and lost focus clear it.
        /// </summary>
        protected bool m_bFocusLock = false;
        private Type m_kWidgetFilter = null;
        private bool m_bDragging = false;
        private Point m_kDragStart;
        private Rectangle m_kDragRect;
        /// <summary>
        /// Widgets held while Ctrl is down: each is selected outside the drag rectangle and
        /// deselected inside it, the reverse of other widgets; null counts as empty.
        /// </summary>
        private ArrayList m_kInverseSelection;
        private Color m_kBoundingBoxColor = Color.Yellow;

        public WidgetMode(TeslaViewPanel kParent)
            : base(kParent)
        {
        }

        public WidgetMode()
        {
        }
        
        public TeslaViewPanel RealParent
        {
            get { return Parent as TeslaViewPanel; }
        }

        public virtual System.Type WidgetFilter
        {
            set { m_kWidgetFilter = value; }
            get { return m_kWidgetFilter; }
        }

        public override bool HandleMouseMove(MouseEventArgs e, Point Delta)
        {
            if (!m_bDragging && !m_bFocusLock)
            {
                m_kCurrentWidget = null;
                // Every matching hit overwrites the last, so the widget latest in the list wins,
                // which is also the one painted last.
                foreach (TeslaViewPanelWidget kWidget in RealParent.TeslaWorld.Widgets)
                {
                    if (WidgetFilter == null || WidgetFilter.IsInstanceOfType(kWidget))
                    {
                        if (kWidget.TestHit(RealParent.theCamera, new Point(e.X, e.Y)))
                        {
                            m_kCurrentWidget = kWidget;
                        }
                    }
                }
            }

            bool bLocalSelection;
            if (m_bDragging)
            {
                m_kDragRect = ToolMode.RectangleFromPoints(m_kDragStart, new Point(e.X, e.Y));
                if ((Control.ModifierKeys & Keys.Control) == 0)
                {
                    m_kInverseSelection = null;
                }
                foreach (TeslaViewPanelWidget kWidget in RealParent.TeslaWorld.Widgets)
                {
                    if (WidgetFilter == null || WidgetFilter.IsInstanceOfType(kWidget))
                    {
                        // Example: with Ctrl held, a widget in the inverse selection that the
                        // rectangle touches is deselected and one outside it stays selected;
                        // without Ctrl the list is dropped and selection equals the rectangle's
                        // hits.
                        bLocalSelection = m_kInverseSelection == null 
                            ? false : m_kInverseSelection.Contains(kWidget);
                        
                        if (m_kDragRect.IntersectsWith(kWidget.GetBounds(RealParent.theCamera)))
                        {
                            kWidget.Selected = !bLocalSelection;
                        }
                        else
                        {
                            kWidget.Selected = bLocalSelection;
                        }
                    }
                }
                RealParent.Refresh();
            }
            else if (m_kCurrentWidget != null)
            {
                // The widget's handlers get the panel this mode belongs to before they run.
                m_kCurrentWidget.RealParent = RealParent;
                m_kCurrentWidget.OnMouseMove(e, Delta);
            }
            return false;
        }        
       
        public override bool HandleMouseUp(MouseEventArgs e)
        {
            bool ret = false;
            if (m_kCurrentWidget != null)
            {
                m_kCurrentWidget.RealParent = RealParent;
                m_kCurrentWidget.OnMouseUp(e);
                m_bFocusLock = false;
            }
            // Only a left-button release ends a drag and reports the event handled.
            if (e.Button == MouseButtons.Left)
            {
                m_bDragging = false;
                ret = true;
                RealParent.Refresh();
            }
            return ret;
        }

        public override void HandleLostFocus()
        {
            m_bFocusLock = false;
        }

        public Color BoundingBoxColor
        {
            set { m_kBoundingBoxColor = value; }
            get { return m_kBoundingBoxColor; }
        }

        public override void HandlePaint(PaintEventArgs e)
        {
            foreach (TeslaViewPanelWidget kWidget in RealParent.TeslaWorld.Widgets)
            {
                kWidget.Paint(RealParent.theCamera, e.Graphics);
            }

            if (m_bDragging)
            {
                Pen kPen = new Pen(m_kBoundingBoxColor);
                kPen.DashStyle = DashStyle.Dash;
                e.Graphics.DrawRectangle(kPen, m_kDragRect);
            }
        }
    }
}
