/*
 * Edit mode for one plant node component in the view panel, with a marker widget and a rotation
 * axis gizmo from PLANTAxisControl. Setting Component needs RealParent in place, because the
 * setter adds the widget to RealParent's world and builds the gizmo around the component. After
 * that, mouse moves either drag the component on a plane facing an orthographic camera, or pick a
 * gizmo axis and rotate the component about it. Each change updates the gizmo and redraws every
 * camera. Key presses and clicks add nothing beyond the base mode.
 */
using System;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.Controls;
using System.Windows.Forms;
using Belief.Math3D;
using System.Drawing;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
    public class PLANTNodeComponentEditMode : WidgetMode
    {
        PLANTNodeComponent m_kComponent;
        public PLANTNodeComponent Component
        {
            get
            {
                return m_kComponent;
            }
            // Each assignment adds one more widget and a new axis control, and the old ones are
            // never removed, so this should be set only once per mode.
            set
            {
                m_kComponent = value;
                // The widget's Position reads and writes the component's Position, so dragging the
                // widget moves the component itself.
                PLANTNodeComponentWidget newWidget = new PLANTNodeComponentWidget(m_kComponent);
                RealParent.TeslaWorld.Widgets.Add(newWidget);
                // The gizmo is created only here, so Component must be assigned before any mouse
                // move reaches the rotate or pick branches that use m_kAxisControl.
                m_kAxisControl = new PLANTAxisControl(RealParent.TeslaWorld);
                m_kAxisControl.SelectedComponent = m_kComponent;
                m_kAxisControl.Create();
            }
        }

        PropertyEditor m_kPropertyBox;
        public PropertyEditor PropertyBox
        {
            get
            {
                return m_kPropertyBox;
            }
            set
            {
                m_kPropertyBox = value;
            }
        }

        PLANTAxisControl m_kAxisControl;
        public PLANTAxisControl AxisControl
        {
            get
            {
                return m_kAxisControl;
            }
            set
            {
                m_kAxisControl = value;
            }
        }

        /// <summary>
        /// PropertyBox must be assigned before the first left-drag, because the drag branch
        /// refreshes it with no null check.
        /// </summary>
        public PLANTNodeComponentEditMode() : base() 
        {
            m_kComponent = null;
            m_kPropertyBox = null;
        }
        public override bool HandleMouseMove(MouseEventArgs e, Point Delta)
        {
            base.HandleMouseMove(e, Delta);
            TeslaCamera curCam = RealParent.theCamera;
            // Left-drag in orthographic views moves the component. Otherwise the right button
            // rotates about the picked axis, and a move with no button held picks that axis.
            if (this.m_kCurrentWidget != null && curCam.ViewType != ViewType.NORMAL)
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    // Each orthographic view drags on the plane through the widget that faces its
                    // camera, so the widget's depth along the view direction stays fixed.
                    Plane WidgetPlane = Plane.Zero;
                    switch (curCam.ViewType)
                    {
                        case ViewType.FRONT:
                            {
                                WidgetPlane = new Plane(Vector3D.ZAxis, m_kCurrentWidget.Position);
                                break;
                            }
                        case ViewType.TOP :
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
                    // The previous mouse position is the current one minus Delta. For example, a
                    // mouse at (120, 80) with Delta (5, -3) casts the earlier ray at (115, 83).
                    curCam.GetCameraRay(e.X - Delta.X, e.Y - Delta.Y, out Start, out Direction);
                    Vector3D start = WidgetPlane.GetIntersection(Start, Start + (Direction * 1000000));

                    curCam.GetCameraRay(e.X, e.Y, out Start, out Direction);
                    Vector3D end = WidgetPlane.GetIntersection(Start, Start + (Direction * 1000000));

                    // Delta is the previous position minus the current one, so subtracting it
                    // moves the widget along with the mouse.
                    Vector3D Diff = start - end;
                    m_kCurrentWidget.Position -= Diff;
                    // The gizmo follows the component's new position unless PositionLock is set.
                    m_kAxisControl.Update();
                    this.RealParent.TeslaWorld.RenderAllCameras();
                    PropertyBox.RefreshPropertyValues();
                }
            }
            else
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Right)
                {
                    if (m_kAxisControl.SelectedAxis != PLANTAxisControl.Axis.NONE)
                    {
                        // Whichever mouse axis moved more drives the rotation. Dragging the full
                        // panel height turns the component one whole turn, for example 50 px in a
                        // 500 px panel gives 36°.
                        int Adjustment = (Math.Abs(Delta.X) > Math.Abs(Delta.Y)) ? Delta.X : Delta.Y;
                        float Percent = ((float)Adjustment / (float)this.RealParent.Height);
                        // The initial value is never kept: SelectedAxis is not NONE here, and the
                        // switch sets the vector for each of X, Y and Z.
                        Vector3D RotVector = Vector3D.XAxis;
                        switch (m_kAxisControl.SelectedAxis)
                        {
                            case PLANTAxisControl.Axis.X:
                                RotVector = Vector3D.XAxis;
                                break;
                            case PLANTAxisControl.Axis.Y:
                                RotVector = Vector3D.YAxis;
                                break;
                            case PLANTAxisControl.Axis.Z:
                                RotVector = Vector3D.ZAxis;
                                break;
                        }
                        Quaternion q = new Quaternion();
                        // The angle is negated. A Percent of 0.1 gives about -0.628 radians, so a
                        // positive delta turns the component the negative way about the axis.
                        q.FromAngleAxis((float)(-(2 * Math.PI) * Percent), RotVector);
                        // The rotation is applied about the world axis and multiplied into the
                        // component's matrix in place, so rotations build on each other.
                        Component.Rotation.Multiply(q.ToRotationMatrix());
                        Component.UpdateRemote();
                        // The gizmo takes on the component's new rotation here, so the next axis
                        // pick tests the rotated axis lines.
                        m_kAxisControl.Update();
                        this.RealParent.TeslaWorld.RenderAllCameras();
                    }
                }
                else if (e.Button == MouseButtons.None)
                {
                    Vector3D start, end;
                    // Picking runs only while no button is held, so the selected axis stays fixed
                    // during a right-button rotation drag.
                    curCam.GetCameraRay(e.X, e.Y, out start, out end);
                    // end holds the ray direction here, and it is stretched into a segment
                    // endpoint for the axis pick.
                    m_kAxisControl.SetSelectedRotationAxis(start, start + (end * 1000000));
                }
            }
            return false;
        }

        /// <summary>
        /// Clicks only go through the base behaviour. Unlike the sample edit mode, no property
        /// editor selection is changed here.
        /// </summary>
        public override bool HandleMouseDown(MouseEventArgs e)
        {
            base.HandleMouseDown(e);
            return false;
        }
        /// <summary>
        /// No key is handled, so Delete and every other key return false.
        /// </summary>
        public override bool HandleKeyDown(KeyEventArgs e)
        {
            return false;
        }

        public override void HandlePaint(System.Windows.Forms.PaintEventArgs e)
        {
            // The view label is drawn after the base painting, so it sits on top at the panel's
            // top-left corner. The SIDE view is labelled "Right".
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

    public class PLANTNodeComponentWidget : TeslaViewPanelWidget
    {
        PLANTNodeComponent m_kNodeComponent;

        public PLANTNodeComponentWidget(PLANTNodeComponent p)
        {
            m_kNodeComponent = p;
            this.Size = new Size(10, 10);
        }

        /// <summary>
        /// The marker is always a filled red square. It has no selected colour, unlike the sample
        /// widgets.
        /// </summary>
        public override void Paint(GartaRa.Common.Controls.ViewPanel.TeslaCamera c, System.Drawing.Graphics g)
        {
            Brush myBrush = Brushes.Red;
            g.FillRectangle(myBrush, GetBounds(c));
        }

        public override Vector3D Position
        {
            get
            {
                return m_kNodeComponent.Position;
            }
            set
            {
                m_kNodeComponent.Position = value;
            }
        }

        public PLANTNodeComponent NodeComponent
        {
            get
            {
                return m_kNodeComponent;
            }
            // Replacing the component here changes which object Position reads and writes. It does
            // not update the axis control's SelectedComponent.
            set
            {
                m_kNodeComponent = value;
            }
        }
    }
}
