/*
 * Edit mode for the sample points of one leaf LOD, each drawn as a small square widget. Dragging
 * with the left button in the front, top or side view moves every selected non-root sample within
 * the view plane. Shift-click on empty space adds a new sample, and the Delete key removes the
 * selected non-root samples. The mode keeps SampleEditor showing the clicked sample and redraws
 * all cameras after each change. LOD and SampleEditor must be set before the mouse and key
 * handlers run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GartaRa.Common.Controls.ViewPanel;
using System.Collections;
using GartaRa.Common.Controls;
using Belief.Math3D;
using System.Drawing;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
    public class PLANTLeafSamplePointEditMode : WidgetMode
    {
        PLANTLeafLOD m_kLOD;
        public PLANTLeafLOD LOD
        {
            get
            {
                return m_kLOD;
            }
            set
            {
                m_kLOD = value;
            }
        }

        PropertyEditor m_kSampleEditor;
        public PropertyEditor SampleEditor
        {
            get
            {
                return m_kSampleEditor;
            }
            set
            {
                m_kSampleEditor = value;
            }
        }

        public PLANTLeafSamplePointEditMode() : base() { }
        /// <summary>
        /// Works out the drag from the previous mouse position (e minus Delta) and the current one.
        /// Both are projected onto a plane through the dragged widget that faces the view, and
        /// their difference is added to each selected sample. The free view is excluded, and the
        /// root sample never moves.
        /// </summary>
        public override bool HandleMouseMove(MouseEventArgs e, Point Delta)
        {
            base.HandleMouseMove(e, Delta);
            TeslaCamera curCam = RealParent.theCamera;
            if (this.m_kCurrentWidget != null &&
                !((PLANTLeafSamplePointWidget)m_kCurrentWidget).Sample.IsRootSample && curCam.ViewType != ViewType.NORMAL &&
                e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // The plane's normal points along the view axis: Z for front, Y for top, X for
                // side. Movement therefore stays in the screen's two axes and keeps the depth
                // unchanged.
                Plane WidgetPlane = Plane.Zero;
                switch (curCam.ViewType)
                {
                    case ViewType.FRONT:
                        {
                            WidgetPlane = new Plane(Vector3D.ZAxis, m_kCurrentWidget.Position);
                            break;
                        }
                    case ViewType.TOP:
                        {
                            WidgetPlane = new Plane(Vector3D.YAxis, m_kCurrentWidget.Position);
                            break;
                        }
                    case ViewType.SIDE:
                        {
                            WidgetPlane = new Plane(Vector3D.XAxis, m_kCurrentWidget.Position);
                            break;
                        }
                }
                Vector3D Start, Direction;
                curCam.GetCameraRay(e.X - Delta.X, e.Y - Delta.Y, out Start, out Direction);
                // The camera ray is turned into a segment a million units long so that
                // GetIntersection, which takes two points, can reach the plane.
                Vector3D start = WidgetPlane.GetIntersection(Start, Start + (Direction * 1000000));

                curCam.GetCameraRay(e.X, e.Y, out Start, out Direction);
                Vector3D end = WidgetPlane.GetIntersection(Start, Start + (Direction * 1000000));

                // Equal to end minus start, the world-space move of the mouse between the two
                // events, applied to every selected sample and not just the one under the cursor.
                Vector3D Diff = -(start - end);
                foreach (PLANTLeafSamplePointWidget widget in TeslaViewPanelWidget.SelectedList)
                {
                    if (!widget.Sample.IsRootSample)
                    {
                        widget.Position = widget.Position + Diff;
                    }
                }
                this.RealParent.TeslaWorld.RenderAllCameras();
                this.SampleEditor.RefreshPropertyValues();
            }
            // Returns false even after a drag.
            return false;
        }

        public override bool HandleMouseDown(MouseEventArgs e)
        {
            // Computed before base.HandleMouseDown, which can change the selection: it is one past
            // the highest child index of the selected samples. Example: samples at 2 and 5
            // selected gives 6; with nothing selected it stays -1 and the new sample is appended.
            int newSampleIndex = -1;
            foreach (PLANTLeafSamplePointWidget widget in TeslaViewPanelWidget.SelectedList)
            {
                int currentIndex = (LOD.Samples.Children.IndexOf(widget.Sample) + 1);
                newSampleIndex = (newSampleIndex < currentIndex) ? currentIndex : newSampleIndex;
            }
            base.HandleMouseDown(e);
            if (this.m_kCurrentWidget == null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Shift plus left click on empty space adds a sample; a click on a widget
                    // (m_kCurrentWidget set) falls through to the selection update below.
                    if ((Control.ModifierKeys & Keys.Shift) > 0)
                    {
                        PLANTLeafSamplePoint pLeafSample = new PLANTLeafSamplePoint();
                        if (newSampleIndex == -1)
                        {
                            LOD.AddSample(pLeafSample);
                        }
                        else
                        {
                            LOD.Samples.Insert(newSampleIndex, pLeafSample);
                        }
                        PLANTLeafSamplePointWidget newWidget = new PLANTLeafSamplePointWidget(pLeafSample);
                        RealParent.TeslaWorld.Widgets.Add(newWidget);
                        // The new point goes on the axis plane through the origin that faces the
                        // view; the free view uses the ground plane with normal Y.
                        Plane widgetPlane = Plane.Zero;
                        switch (RealParent.theCamera.ViewType)
                        {
                            case ViewType.FRONT:
                                widgetPlane = new Plane(Vector3D.ZAxis, Vector3D.Zero);
                                break;
                            case ViewType.TOP:
                                widgetPlane = new Plane(Vector3D.YAxis, Vector3D.Zero);
                                break;
                            case ViewType.SIDE:
                                widgetPlane = new Plane(Vector3D.XAxis, Vector3D.Zero);
                                break;
                            case ViewType.NORMAL:
                                widgetPlane = new Plane(Vector3D.YAxis, Vector3D.Zero);
                                break;
                        }
                        Vector3D start;
                        Vector3D direction;
                        RealParent.theCamera.GetCameraRay(e.X, e.Y, out start, out direction);
                        newWidget.Position = widgetPlane.GetIntersection(start, start + (direction * 1000000));
                        m_kCurrentWidget = newWidget;
                        m_kCurrentWidget.Selected = true;
                        this.RealParent.TeslaWorld.RenderAllCameras();
                        // Returns true here, skipping the SampleEditor update below, so the editor
                        // does not switch to the new sample.
                        return true;
                    }
                }
            }
            // Shows the sample of the clicked widget, or clears the editor when the click hit no
            // widget.
            SampleEditor.SelectedObject = (m_kCurrentWidget != null) ?
                (m_kCurrentWidget as PLANTLeafSamplePointWidget).Sample :
                null;
            this.RealParent.TeslaWorld.RenderAllCameras();
            return false;
        }
        public override bool HandleKeyDown(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Delete)
            {
                // The selection is copied first, so the loop goes over a fixed list while widgets
                // are deselected and removed.
                ArrayList currentSelectedWidget = new ArrayList(GartaRa.Common.Controls.ViewPanel.TeslaViewPanelWidget.SelectedList);
                foreach (PLANTLeafSamplePointWidget widget in currentSelectedWidget)
                {
                    if (!widget.Sample.IsRootSample)
                    {
                        widget.Selected = false;
                        RealParent.TeslaWorld.Widgets.Remove(widget);
                        // The widget is deselected and removed from the world before its sample is
                        // destroyed; root samples are skipped and stay in place.
                        widget.Sample.DestroyRemote();
                    }
                }
                this.RealParent.TeslaWorld.RenderAllCameras();
                // Delete is reported as handled even when only the root sample was selected and
                // nothing was removed.
                return true;
            }
            return false;
        }

        public override void HandlePaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.HandlePaint(e);
            string OverallUI = "";
            switch (RealParent.theCamera.ViewType)
            {
                case ViewType.FRONT:
                    OverallUI = "Front";
                    break;
                case ViewType.TOP:
                    OverallUI = "Top";
                    break;
                case ViewType.SIDE:
                    OverallUI = "Right";
                    break;
                case ViewType.NORMAL:
                    OverallUI = "Free";
                    break;
            }
            e.Graphics.DrawString(OverallUI, RealParent.Font, Brushes.White, 0, 0);
        }
    }

    /// <summary>
    /// View widget for one leaf sample point; it reads and writes the sample itself, so moving the
    /// widget changes the sample data.
    /// </summary>
    public class PLANTLeafSamplePointWidget : TeslaViewPanelWidget
    {
        PLANTLeafSamplePoint m_kSample;

        public PLANTLeafSamplePointWidget(PLANTLeafSamplePoint p)
        {
            m_kSample = p;
            // Screen size of the marker square in pixels, used by GetBounds when painting.
            this.Size = new Size(10, 10);
        }

        public override void Paint(GartaRa.Common.Controls.ViewPanel.TeslaCamera c, System.Drawing.Graphics g)
        {
            // Root samples are filled squares and other samples are outlines; yellow marks
            // selection and red marks the rest, so the root stays easy to spot.
            if (!Sample.IsRootSample)
            {
                Pen myPen = (this.Selected) ? Pens.Yellow : Pens.Red;
                g.DrawRectangle(myPen, GetBounds(c));
            }
            else
            {
                Brush myBrush = (this.Selected) ? Brushes.Yellow : Brushes.Red;
                g.FillRectangle(myBrush, GetBounds(c));
            }
        }

        public override Vector3D Position
        {
            get
            {
                return m_kSample.Position;
            }
            set
            {
                m_kSample.Position = value;
            }
        }

        public PLANTLeafSamplePoint Sample
        {
            get
            {
                return m_kSample;
            }
            set
            {
                m_kSample = value;
            }
        }
    }
}
