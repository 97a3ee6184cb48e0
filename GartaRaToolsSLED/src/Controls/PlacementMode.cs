/*
 * Turns mouse, keyboard and drag-and-drop input on the SLED view panel into selecting, moving,
 * rotating, deleting and creating world objects, and into waypoint linking through a right-click
 * menu. A left press either picks an object and records where the cursor ray meets the grid plane,
 * so later moves shift the selection by the change in that point, or marks the corner of a
 * selection box. A right drag rotates the selection around the axis that was highlighted during
 * earlier moves with no button held. The fields are written on mouse down and read on move and up,
 * so what a move does depends on the press before it. Every handler reaches the world, camera and
 * grid through the parent panel cast to TeslaViewPanelSLED.
 */
using System;
using Microsoft.Win32;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED;
using Belief.Math3D;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Controls
{
    public partial class PlacementMode : ToolMode
    {
        /// <summary>
        /// Read only in HandleMouseMove: while true, the next move event is consumed with no action
        /// and the flag is reset to false.
        /// </summary>
        private bool					m_bLeftClickFlag = false;
        /// <summary>
        /// Screen-space rectangle between SelectionBoxStart and the current cursor, always with
        /// non-negative size; HandlePaint draws it and HandleMouseMoveLeft tests object screen
        /// points against it.
        /// </summary>
        private Rectangle				SelectionBox;
        /// <summary>
        /// Client-pixel position of the last left press, the fixed corner of the selection box.
        /// </summary>
        private Point					SelectionBoxStart;
		/// <summary>
		/// True when Ctrl or Shift was held at the left press; the press and the box drag then add
		/// to the selection instead of replacing it.
		/// </summary>
		private bool					m_bDoNotUnSelectObjects = false;
		/// <summary>
		/// Set by the first left drag that is not an object drag; cleared at the next left press,
		/// or at a left release made without Ctrl or Shift.
		/// </summary>
		private bool					m_bDrawSelectionBox = false;
		/// <summary>
		/// True only when the left press landed on an object and the cursor ray also hit the grid
		/// plane; otherwise a left drag becomes box selection.
		/// </summary>
		private bool					m_bDragObjects = false;

        /// <summary>
        /// Segment of the last cast cursor ray: end = start + direction *
        /// TeslaCamera.MAX_RAY_LENGTH, recomputed by every method that casts a ray.
        /// </summary>
        private Vector3D CurrentCameraRayStart;
        private Vector3D CurrentCameraRayEnd;
        /// <summary>
        /// Grid-plane hit from the previous drag step; each move subtracts it from the new hit to
        /// get the offset to apply.
        /// </summary>
        private Vector3D PointerPosition;
        private Vector3D PointerDiff;

		public PlacementMode() : base()
		{
		}

        /// <summary>
        /// Casts Parent on every access, so using this mode on a panel of another type throws
        /// InvalidCastException.
        /// </summary>
        public TeslaViewPanelSLED RealParent { get { return (TeslaViewPanelSLED)Parent; } }

        public override bool HandleMouseDown(MouseEventArgs e)
        {
            bool bHandled = false;

            // With no camera, no press is handled and the drag and box state from the last press
            // stays as it was.
            if(this.RealParent.theCamera != null)
            {
                if(e.Button == MouseButtons.Left)
                {
                    HandleMouseDownLeft(e);
                    bHandled = true;
                }
                else if(e.Button == MouseButtons.Right)
                {
                    HandleMouseDownRight(e);
                    bHandled = true;
                }
            }

            return bHandled;
        }

        /// <summary>
        /// A press on an object selects it (Ctrl or Shift adds it to the selection) and starts
        /// dragging the selection; a press on empty space starts a selection box.
        /// </summary>
        protected void HandleMouseDownLeft(MouseEventArgs e)
        {
            GameWorld kWorld = RealParent.World;

            SelectionBoxStart = new Point(e.X, e.Y);
            m_bDrawSelectionBox = false;
            m_bDoNotUnSelectObjects = (Control.ModifierKeys & (Keys.Control | Keys.Shift)) != Keys.None;

            // When the pressed object is already selected, the selection is left unchanged, so a
            // multi-object selection can be dragged as a whole.
            GameObject kObject = RealParent.GetPickObject();
            m_bDragObjects = kObject != null;
            if(m_bDragObjects)
            {
                if(!kWorld.SelectedObjects.Contains(kObject))
                {
                    if(!m_bDoNotUnSelectObjects)
                    {
                        kWorld.ClearSelection(false);
                    }
                    kWorld.SelectObject(kObject, true);
                }
                // A ray that misses the grid plane cancels the drag here, so the following left
                // moves fall through to box selection.
                m_bDragObjects = GetPointerPosition(e, out PointerPosition);
            }
        }

        /// <summary>
        /// Where the cursor ray meets the grid plane.
        /// </summary>
        private bool GetPointerPosition(MouseEventArgs e, out Vector3D kPosition)
        {
            Vector3D wDirection;
            RealParent.theCamera.GetCameraRay(e.X, e.Y, out CurrentCameraRayStart, out wDirection);
            // GetIntersection takes two points, so the direction is turned into a finite segment
            // of MAX_RAY_LENGTH.
            CurrentCameraRayEnd = CurrentCameraRayStart + wDirection * TeslaCamera.MAX_RAY_LENGTH;

            return RealParent.World.GridController.GetIntersection(CurrentCameraRayStart, CurrentCameraRayEnd, out kPosition);
        }

        /// <summary>
        /// A right press only adds the picked object to the selection; the link menu is shown on
        /// release, by HandleMouseUpRight.
        /// </summary>
        protected void HandleMouseDownRight(MouseEventArgs e)
        {
            GameObject kObject = RealParent.GetPickObject();
            if(kObject != null)
            {
                RealParent.World.SelectObject(kObject, true);
            }
        }




        /// <summary>
        /// Unlike HandleMouseDown, this does not check for a camera.
        /// </summary>
        public override bool HandleMouseUp(MouseEventArgs e)
        {
            bool bHandled = false;

            if(e.Button == MouseButtons.Left)
            {
                HandleMouseUpLeft(e);
                bHandled = true;
            }
            else if(e.Button == MouseButtons.Right)
            {
                HandleMouseUpRight(e);
                bHandled = true;
            }

            return bHandled;
        }

        protected void HandleMouseUpLeft(MouseEventArgs e)
        {
            SLEDCamera kCamera = RealParent.SLEDCamera;
            GameWorld kWorld = RealParent.World;

            // Nothing here runs while Ctrl or Shift is held; without them, a finished box drag
            // only ends the box and repaints, keeping what it selected.
            if(((Control.ModifierKeys & Keys.Control) != Keys.Control) &&
                ((Control.ModifierKeys & Keys.Shift) != Keys.Shift))
            {
				if(m_bDrawSelectionBox)
				{
					m_bDrawSelectionBox = false;
					RealParent.Refresh();
					return;
				}

	            // Single click...
	            if(!RealParent.MouseHasMovedSinceMouseDown)
	            {
	                // A click on an already selected object kept the whole selection on the press;
	                // releasing without movement narrows it to that object alone.
	                GameObject pickObj = RealParent.GetPickObject();
	                if(pickObj != null)
	                {
			            kWorld.ClearSelection(false);
						kWorld.SelectObject(pickObj, true);
					}
				}
            }
        }

        protected void HandleMouseUpRight(MouseEventArgs e)
        {
            SLEDCamera kCamera = RealParent.SLEDCamera;
            GameWorld kWorld = RealParent.World;

            // The GetType comparison is exact, so subclasses of LinkableGameObject never get the
            // menu; any mouse movement between press and release also suppresses it.
            if(!RealParent.MouseHasMovedSinceMouseDown &&
                (kWorld.CurrentSelectedObject != null) &&
                (kWorld.CurrentSelectedObject.GetType() == typeof(LinkableGameObject)))
            {
                ContextMenu contextMenu = BuildRightClickMenu((LinkableGameObject)kWorld.CurrentSelectedObject);
                // Control.MousePosition is in screen coordinates; Show needs coordinates relative
                // to the panel.
                Point p = RealParent.PointToClient(Control.MousePosition);
                contextMenu.Show(RealParent, p);
            }
        }

        /// <summary>
        /// Adds one item per link direction: "Break" naming the linked object when a link exists,
        /// else "Add". For an object whose Next is named WP2 and which has no Previous, the items
        /// are "Break Next (WP2)" and "Add Previous".
        /// </summary>
        protected ContextMenu BuildRightClickMenu(LinkableGameObject obj)
        {
            ContextMenu contextMenu = new ContextMenu();

            string strNext = "Next";
            string strPrevious = "Previous";

            // Objects with the "IsTrain" linking trait get Forward and Backward as labels instead
            // of Next and Previous; the handlers are the same.
            if(obj.LinkingTrait == "IsTrain")
            {
                strNext = "Forward";
                strPrevious = "Backward";
            }

            if(obj.Next != null)
            {
                MenuItem breakNext = new MenuItem("Break " + strNext + " (" + obj.Next.Name + ")", new System.EventHandler(OnBreakNextWaypoint));
                contextMenu.MenuItems.Add(breakNext);
            }
            else
            {
                MenuItem addNext = new MenuItem("Add " + strNext, new System.EventHandler(OnAddNextWaypoint));
                contextMenu.MenuItems.Add(addNext);
            }

            if(obj.Previous != null)
            {
                MenuItem breakPrevious = new MenuItem("Break " + strPrevious + " (" + obj.Previous.Name + ")", new System.EventHandler(OnBreakPreviousWaypoint));
                contextMenu.MenuItems.Add(breakPrevious);
            }
            else
            {
                MenuItem addPrevious = new MenuItem("Add " + strPrevious, new System.EventHandler(OnAddPreviousWaypoint));
                contextMenu.MenuItems.Add(addPrevious);
            }

            return contextMenu;
        }

        public override bool HandleMouseMove(MouseEventArgs e, Point Delta)
        {
			bool bHandled = false;

            if(m_bLeftClickFlag)
            {
				bHandled = true;
				m_bLeftClickFlag = false;
                return bHandled;
            }

			if(e.Button == MouseButtons.Left)
			{
				HandleMouseMoveLeft(e, Delta);
				bHandled = true;
			}
			else if(e.Button == MouseButtons.Right)
			{
				HandleMouseMoveRight(e, Delta);
				bHandled = true;
			}
			else if(e.Button == MouseButtons.None)
			{
				if(RealParent.World.SelectedObjects.Count > 0)
				{
					Vector3D wDirection;
					RealParent.theCamera.GetCameraRay(e.X, e.Y, out CurrentCameraRayStart, out wDirection);
					CurrentCameraRayEnd = CurrentCameraRayStart + wDirection * TeslaCamera.MAX_RAY_LENGTH;

					RealParent.World.AxisController.SetSelectedRotationAxis(CurrentCameraRayStart, CurrentCameraRayEnd);
				}
			}

            return bHandled;
        }

		/// <summary>
		/// Drags the selection across the grid plane, or grows the selection box and selects
		/// the objects whose positions lie inside it.
		/// </summary>
		protected void HandleMouseMoveLeft(MouseEventArgs e, Point Delta)
		{
			GameWorld kWorld = RealParent.World;

			if(m_bDragObjects)
			{
				Vector3D kPosition;
				// A move whose ray misses the grid is skipped without updating PointerPosition, so
				// the next hit applies the whole offset since the last hit.
				if(GetPointerPosition(e, out kPosition))
				{
					PointerDiff = kPosition - PointerPosition;
					PointerPosition = kPosition;
					kWorld.MoveSelectedObjects(PointerDiff);
					RealParent.Refresh();
				}
				return;
			}

			m_bDrawSelectionBox = true;
			// Min and max keep the rectangle valid when dragging up or left: start (100,80) and
			// cursor (40,120) give left 40, top 80, right 100, bottom 120, a 60x40 box.
			SelectionBox = Rectangle.FromLTRB(Math.Min(SelectionBoxStart.X, e.X), Math.Min(SelectionBoxStart.Y, e.Y),
				Math.Max(SelectionBoxStart.X, e.X), Math.Max(SelectionBoxStart.Y, e.Y));

			// Without modifiers the selection is rebuilt on each move, so objects drop out again
			// as the box shrinks; with modifiers, objects stay selected once the box has touched
			// them.
			if(!m_bDoNotUnSelectObjects)
			{
				kWorld.ClearSelection(false);
			}
			foreach(GameObject kObject in kWorld.Objects)
			{
				// Only each object's position projected to the screen is tested, so an object
				// whose origin lies outside the box is not picked even if its body overlaps it.
				if(SelectionBox.Contains(RealParent.theCamera.WorldToScreenPoint(kObject.Position)))
				{
					kWorld.SelectObject(kObject, false);
				}
			}
			// SelectObject got false inside the loop; listeners are updated once here for the
			// whole change.
			kWorld.UpdateSelectListeners();
			RealParent.Refresh();
		}

		protected void HandleMouseMoveRight(MouseEventArgs e, Point Delta)
		{
            SLEDCamera kCamera = RealParent.SLEDCamera;
            GameWorld kWorld = RealParent.World;

            Vector3D wDirection;
            kCamera.GetCameraRay(e.X, e.Y, out CurrentCameraRayStart, out wDirection);
            CurrentCameraRayEnd = CurrentCameraRayStart + wDirection * TeslaCamera.MAX_RAY_LENGTH;

            // Rotation needs both a selection and an axis set by an earlier button-free hover;
            // otherwise the drag does nothing.
            if ((kWorld.SelectedObjects.Count > 0) && (kWorld.AxisController.SelectedAxis != AxisControl.Axis.NONE))
            {
                    int moveDistance = Delta.X;
                    // The larger delta component drives the rotation, and a tie goes to Y: Delta
                    // (5,-5) uses -5.
                    if (Math.Abs(Delta.Y) >= Math.Abs(Delta.X))
                    {
                        moveDistance = Delta.Y;
                    }

                    // Dividing by panel height makes a drag of one full panel height one full
                    // turn. With Height 400 and Delta (3,-20): -20/400 = -0.05, angle =
                    // -2π*(-0.05) ≈ +0.314 rad (18°).
                    float fMoveAmount = (float)moveDistance / (float)RealParent.Height;

                    // The X axis is the default, so an axis value other than X, Y or Z rotates
                    // about X.
                    Vector3D axis = Vector3D.XAxis;
                    switch (kWorld.AxisController.SelectedAxis)
                    {
                        case AxisControl.Axis.X:
                            axis = Vector3D.XAxis;
                            break;

                        case AxisControl.Axis.Y:
                            axis = Vector3D.YAxis;
                            break;

                        case AxisControl.Axis.Z:
                            axis = Vector3D.ZAxis;
                            break;
                    }
                    kWorld.RotateSelectedObjects((float)(-(Math.PI * 2.0) * (double)fMoveAmount), axis);
                    RealParent.Refresh();
            }
		}

        public override bool HandleKeyDown(KeyEventArgs e)
        {
            SLEDCamera kCamera = RealParent.SLEDCamera;
            GameWorld kWorld = RealParent.World;

            // Each key press steps 10 degrees or 50 units; with Ctrl held, 1 degree or 5 units.
            float fAngle = (float)Math3D.DegToRad(10.0f);
            float fMoveDist = 50.0f;

            if((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                fAngle = (float)Math3D.DegToRad(1.0f);
                fMoveDist = 5.0f;
            }

            bool bHandled = false;
            switch(e.KeyCode)
            {
                case Keys.Delete:
                    if(kWorld.SelectedObjects.Count > 0)
                    {
                        // The loop runs over a copy, so it does not depend on whether RemoveObject
                        // changes SelectedObjects while objects are being removed.
                        ArrayList arr = new ArrayList(kWorld.SelectedObjects);
                        kWorld.BatchObjectActions = true;
                        foreach(GameObject kSelectedObject in arr)
                        {
                            kWorld.RemoveObject(kSelectedObject.Name);
                        }
                        kWorld.BatchObjectActions = false;
                        RealParent.Refresh();
                    }

                    bHandled = true;
                    break;

                case Keys.M:
                    if(kWorld.SelectedObjects.Count > 0)
                    {
                        // Shifts the selection by camera position minus AxisController.Position,
                        // which moves a point lying at that position onto the camera.
                        kWorld.MoveSelectedObjects(kCamera.Position - kWorld.AxisController.Position);
                        RealParent.Refresh();
                    }

                    bHandled = true;
                    break;
                // Keypad pairs rotate in opposite directions about one axis: 4/6 about Y, 8/2
                // about X, 7/9 about Z.
                case Keys.NumPad4:
                    kWorld.RotateSelectedObjects(fAngle, Vector3D.YAxis);
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.NumPad6:
                    kWorld.RotateSelectedObjects(-fAngle, Vector3D.YAxis);
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.NumPad8:
                    kWorld.RotateSelectedObjects(fAngle, Vector3D.XAxis);
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.NumPad2:
                    kWorld.RotateSelectedObjects(-fAngle, Vector3D.XAxis);
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.NumPad7:
                    kWorld.RotateSelectedObjects(-fAngle, Vector3D.ZAxis);
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.NumPad9:
                    kWorld.RotateSelectedObjects(fAngle, Vector3D.ZAxis);
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.NumPad5:
                    foreach(GameObject kObject in kWorld.SelectedObjects)
                    {
                        // Each selected object gets a new matrix from Matrix.CreateMatrix in place
                        // of its rotation; Update is called after each assignment.
                        kObject.Rotation = Matrix.CreateMatrix();
                        kObject.Update();
                    }
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.Add:
                    // Add and Subtract move the selection straight up or down along world Y.
                    kWorld.MoveSelectedObjects(new Vector3D(0.0f, fMoveDist, 0.0f));
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.Subtract:
                    kWorld.MoveSelectedObjects(new Vector3D(0.0f, -fMoveDist, 0.0f));
                    RealParent.Refresh();
                    bHandled = true;
                    break;

                case Keys.NumPad3:
                    break;

                case Keys.Multiply:
                    break;

                case Keys.Separator:
                    break;
            }

            return bHandled;
        }

        public override bool HandleDragEnter(System.Windows.Forms.DragEventArgs e)
        {
            // Every drag over the panel is offered the copy effect; the false return leaves the
            // event unhandled.
            e.Effect = DragDropEffects.Copy;
            return false;
        }

        public override bool HandleDragDrop(System.Windows.Forms.DragEventArgs e)
        {
            // The dropped text is used as the object type name. GetData returns null for non-text
            // drops, which are ignored.
            object data = e.Data.GetData(DataFormats.Text);
            if(data == null)
            {
                return false;
            }
            string typelocation = data.ToString();
            // The position comes from CreateObject reading the current mouse position, and no name
            // is asked for, so the type text also becomes the object name.
            CreateObject(typelocation, false);

            return true;
        }

		public override void HandlePaint(System.Windows.Forms.PaintEventArgs e)
		{
			if(m_bDrawSelectionBox)
			{
				Pen blue = new Pen(Color.CornflowerBlue, 3);
				e.Graphics.DrawRectangle(blue, SelectionBox);
			}
            
            // When the camera is locked to a plane, the mission bounds are drawn on the y = 0
            // plane, with the rectangle's X and Y mapped to world X and Z.
            if(RealParent.theCamera.LockedToPlane)
            {
                RectangleF kRect = MainForm.ActiveSLEDDoc.MissionProperties.MissionBounds;
                Vector3D v1, v2, v3, v4;
                v1 = new Vector3D(kRect.X, 0.0f, kRect.Y);
                v2 = new Vector3D(kRect.X + kRect.Width, 0.0f, kRect.Y);
                v3 = new Vector3D(kRect.X, 0.0f, kRect.Y + kRect.Height);
                v4 = new Vector3D(kRect.X + kRect.Width, 0.0f, kRect.Y + kRect.Height);
                Point[] pts = new Point[4];
                // Points run v1, v2, v4, v3 to follow the perimeter instead of crossing it. Bounds
                // (0,0,100,50) give (0,0,0), (100,0,0), (100,0,50), (0,0,50).
                pts[0] = RealParent.theCamera.WorldToScreenPoint(v1);
                pts[1] = RealParent.theCamera.WorldToScreenPoint(v2);
                pts[2] = RealParent.theCamera.WorldToScreenPoint(v4);
                pts[3] = RealParent.theCamera.WorldToScreenPoint(v3);

                Pen red = new Pen(Color.Red, 3);
                e.Graphics.DrawPolygon(red, pts);
            }
		}

        /// <summary>
        /// The menu was built for CurrentSelectedObject, so the break handlers unlink that same
        /// object and assume it is still selected when the item is chosen.
        /// </summary>
        protected void OnBreakNextWaypoint(object source, System.EventArgs e)
        {
            //Remove the Next
            ((LinkableGameObject)RealParent.World.CurrentSelectedObject).Next = null;
        }

        protected void OnBreakPreviousWaypoint(object source, System.EventArgs e)
        {
            //Remove the Previous 
            ((LinkableGameObject)RealParent.World.CurrentSelectedObject).Previous = null;
        }

        protected void OnAddNextWaypoint(object source, System.EventArgs e)
        {
            // WaypointMode is pushed over this mode and takes the panel's input until it pops
            // itself.
            Parent.PushMode(new WaypointMode(RealParent, WaypointMode.WaypointAddMode.NEXT));
        }

        protected void OnAddPreviousWaypoint(object source, System.EventArgs e)
        {
            Parent.PushMode(new WaypointMode(RealParent, WaypointMode.WaypointAddMode.PREVIOUS));
        }


        /// <summary>
        /// True when the category carries either of the two ground or sea lock traits; the result
        /// is passed to both the grid intersection and object creation.
        /// </summary>
        private bool SnapToTerrain(Schema.ObjectCategory kCategory)
        {
            if (kCategory.Traits.Contains("IsLockedToGround") ||
                kCategory.Traits.Contains("IsLockedToSea"))
            {
                return true;
            }
            return false;
        }

        protected void CreateObject(string type, bool bAskForName)
		{
            // The ray comes from the current cursor position converted to client coordinates, not
            // from any event's coordinates.
            Point p = RealParent.PointToClient(Control.MousePosition);
            Vector3D wDirection;
            RealParent.theCamera.GetCameraRay(p.X, p.Y, out CurrentCameraRayStart, out wDirection);
            CurrentCameraRayEnd = CurrentCameraRayStart + wDirection * TeslaCamera.MAX_RAY_LENGTH;
            Vector3D wintersect;

            Schema.ObjectType kOT = App.GameSchema.GetObjectTypeByName(type);
            bool bSnapToTerrain = SnapToTerrain(kOT.Category);

            // Nothing is created when the ray misses the grid plane.
            if (RealParent.SLEDCamera.World.GridController.GetIntersection(CurrentCameraRayStart, CurrentCameraRayEnd, out wintersect, bSnapToTerrain))
            {
                string sTypeName;

                if(bAskForName)
                {
                    // With bAskForName set, a modal dialog prompts for the name; otherwise the
                    // type name itself is passed as the object name.
                    sTypeName = this.GetNewObjectName(type);
                }
                else
                {
                    sTypeName = type;
                }
                    
                RealParent.World.CreateObject(sTypeName, kOT, wintersect, bSnapToTerrain);
                RealParent.Refresh();
            }
		}

		protected string GetNewObjectName(string type)
		{
			NameDialog NewObjectDialog = new NameDialog("Create New Object");
			// The dialog is prefilled with MakeUniqueName(type), and whatever Value holds after
			// the modal dialog closes is returned.
			NewObjectDialog.Value = RealParent.SLEDCamera.World.MakeUniqueName(type);
			NewObjectDialog.ShowDialog(RealParent.Parent);
			
			return NewObjectDialog.Value;
		}
	}
}
