/*
 * Tool mode that selects, moves, resizes, rotates and deletes habitat layers on the terrain. Mouse
 * moves with no button pressed hover-test the screen corners that BaseEnvironmentMode stored when
 * painting. The cursor within 5 pixels of an edge marks that side, or two sides at a corner, and
 * the cursor inside the outline marks ALL; the cursor shape follows the result. Left drags then
 * resize the layer in its unrotated frame or move its centre, and right drags rotate it. A left
 * click without movement picks layers under the cursor ray.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls {
public class HabitatEditMode : BaseEnvironmentMode {

    public HabitatEditMode() {
    }

    /// <summary>
    /// A left press on an edge or inside the selected layer, as the last hover pass classified
    /// it, starts a resize or a move; the press point is kept, also in the layer's unrotated
    /// axes, as the reference for the drag.
    /// </summary>
    public override bool HandleMouseDown(MouseEventArgs e) {
        if( e.Button == MouseButtons.Left && WorldTerrain.SelectedLayer != null ){
            SidesMouseDragging = SidesMouseOver;
            if (SidesMouseDragging == MovementSides.NONE) return false;

            HabitatLayerEditor kLayer = WorldTerrain.SelectedLayer;
            RealParent.SLEDCamera.GetGroundPoint(e.X, e.Y, out m_kLastDownPos);
            Vector2D ptDown = new Vector2D(m_kLastDownPos.x, m_kLastDownPos.z);
            m_kLastDownPosRot = ptDown.RotateAroundPoint(-kLayer.Angle, kLayer.Center);
            // Keeping the offset from the centre lets a move hold the grabbed point under the
            // cursor instead of snapping the centre to it.
            m_kMouseDownOffset = ptDown - kLayer.Center;
            return true;
        }
        return false;
    }

    public override bool HandleMouseMove(MouseEventArgs e, Point Delta) {        

        if( e.Button == MouseButtons.Left ){
            if (WorldTerrain.SelectedLayer == null) return false;

            Vector3D ptNewWorldPos;
            RealParent.SLEDCamera.GetGroundPoint(e.X, e.Y, out ptNewWorldPos);
            m_kLastDownPos = ptNewWorldPos;
            if ((SidesMouseDragging != MovementSides.NONE) && (SidesMouseDragging != MovementSides.ALL)){
                //resize until the end of time
                HabitatLayerEditor kLayer = WorldTerrain.SelectedLayer;

                Vector2D ptNewWorldPosRot = new Vector2D(ptNewWorldPos.x, ptNewWorldPos.z);
                ptNewWorldPosRot = ptNewWorldPosRot.RotateAroundPoint(-kLayer.Angle, kLayer.Center);
                // The delta is taken between consecutive moves, not from the press, because
                // m_kLastDownPosRot advances on every move. At angle 0, a move from (10,10) to
                // (13,10) gives (3,0).
                Vector2D DeltaCopyRot = ptNewWorldPosRot - m_kLastDownPosRot;
                m_kLastDownPosRot = ptNewWorldPosRot;

                Vector2D DeltaCopyRotX = new Vector2D(DeltaCopyRot.x, 0);
                Vector2D DeltaCopyRotZ = new Vector2D(0, DeltaCopyRot.y);

                // The right edge grows Size by dx and the left edge shrinks it by dx. The saved
                // corner is restored after the size change, which pins the opposite edges.
                // Example: dragging the right edge by +3 on a layer 20 wide gives a width of 23
                // with the left edge unchanged.
                if ((SidesMouseDragging & MovementSides.RIGHT) == MovementSides.RIGHT) {
                    Vector2D OldTemp = kLayer.TopLeft;
                    kLayer.Size += DeltaCopyRotX;
                    kLayer.TopLeft = OldTemp;
                } else if ((SidesMouseDragging & MovementSides.LEFT) == MovementSides.LEFT) {
                    Vector2D OldTemp = kLayer.BottomRight;
                    kLayer.Size -= DeltaCopyRotX;
                    kLayer.BottomRight = OldTemp;
                }
                // The layer's local y axis holds the top and bottom edges. The y check is
                // independent of the x check, so a corner drag such as TOP|RIGHT changes both
                // width and height.
                if ((SidesMouseDragging & MovementSides.TOP) == MovementSides.TOP) {
                    Vector2D OldTemp = kLayer.BottomRight;
                    kLayer.Size -= DeltaCopyRotZ;
                    kLayer.BottomRight = OldTemp;
                } else if ((SidesMouseDragging & MovementSides.BOTTOM) == MovementSides.BOTTOM) {
                    Vector2D OldTemp = kLayer.TopLeft;
                    kLayer.Size += DeltaCopyRotZ;
                    kLayer.TopLeft = OldTemp;
                }
                MainForm.RefreshPropertyEditor();
                this.RealParent.Refresh();
            }else if (SidesMouseDragging == MovementSides.ALL) {
                //moving for times unknown
                Vector2D PointWorld = new Vector2D( ptNewWorldPos.x, ptNewWorldPos.z );;
                // The centre follows the cursor minus the offset recorded at the press.
                WorldTerrain.SelectedLayer.Center = PointWorld - m_kMouseDownOffset;
                MainForm.RefreshPropertyEditor();
                this.RealParent.Refresh();

            }
        } else if( e.Button == MouseButtons.Right ){
            if (WorldTerrain.SelectedLayer == null) return false;

            HabitatLayerEditor kLayer = WorldTerrain.SelectedLayer;
            // A drag over the full panel height turns the layer by 2π; 100 pixels on a
            // 400-pixel-high panel adds π/2.
            kLayer.Angle += (float)Delta.Y/(float)this.RealParent.Height*2.0f*(float)Math.PI;
             MainForm.RefreshPropertyEditor();
            this.RealParent.Refresh();
        } else {
            if (WorldTerrain.SelectedLayer == null) {
                if (this.RealParent.Cursor != Cursors.Default)
                    this.RealParent.Cursor = Cursors.Default;
                return false;
            }
            
            Point pMouse = RealParent.PointToClient(Control.MousePosition);

            //Test Left, Right, Top, Bottom
            SidesMouseOver = MovementSides.NONE;
            Point spt1 = new Point(0), spt2 = new Point(0);
            // TOP and BOTTOM exclude each other, as do RIGHT and LEFT, so at most one horizontal
            // and one vertical side are set; a corner gives a pair such as TOP|RIGHT.
            if(DistanceFromLine(pTL, pTR, new Point(pMouse.X, pMouse.Y))<5){
                SidesMouseOver |= MovementSides.TOP;
                spt1 = pTL;
                spt2 = pTR;
            } else if(DistanceFromLine(pBL, pBR, new Point(pMouse.X, pMouse.Y))<5){
                SidesMouseOver |= MovementSides.BOTTOM;
                spt1 = pBL;
                spt2 = pBR;
            }
            
            if(DistanceFromLine(pTR, pBR, new Point(pMouse.X, pMouse.Y))<5){
                // At a corner, spt1 and spt2 become the diagonal through the two corners next to
                // it, so TOP|RIGHT uses BR to TL and the cursor is chosen from that diagonal's
                // slope.
                if (SidesMouseOver == MovementSides.TOP) {
                    spt1 = pBR;
                    spt2 = pTL;
                } else if (SidesMouseOver == MovementSides.BOTTOM) {
                    spt1 = pTR;
                    spt2 = pBL;
                } else {
                    spt1 = pTR;
                    spt2 = pBR;
                }
                SidesMouseOver |= MovementSides.RIGHT;
            } else if (DistanceFromLine(pTL, pBL, new Point(pMouse.X, pMouse.Y)) < 5) {
                if (SidesMouseOver == MovementSides.TOP) {
                    spt1 = pTR;
                    spt2 = pBL;
                } else if (SidesMouseOver == MovementSides.BOTTOM) {
                    spt1 = pBR;
                    spt2 = pTL;
                } else {
                    spt1 = pTL;
                    spt2 = pBL;
                }
                SidesMouseOver |= MovementSides.LEFT;
            }

            if (SidesMouseOver != MovementSides.NONE) {
                // A vertical screen line gets SizeWE. Otherwise a slope magnitude under 0.5 picks
                // SizeNS, over 5 picks SizeWE, and anything between picks a diagonal cursor by
                // sign; a slope of 1 gives SizeNESW.
                if (spt1.X == spt2.X)
                    this.RealParent.Cursor = Cursors.SizeWE;
                else {
                    float fSlope = (float)(spt2.Y - spt1.Y) / (float)(spt2.X - spt1.X);
                    float fPlusTheta = 0.5f;
                    float fMinusTheta = 5f;
                    if ((fSlope > -fPlusTheta) && (fSlope < fPlusTheta)) {
                        this.RealParent.Cursor = Cursors.SizeNS;
                    } else if ((fSlope > fPlusTheta) && (fSlope < fMinusTheta)) {
                        this.RealParent.Cursor = Cursors.SizeNESW;
                    } else if ((fSlope < -fPlusTheta) && (fSlope > -fMinusTheta)) {
                        this.RealParent.Cursor = Cursors.SizeNWSE;
                    } else {
                        this.RealParent.Cursor = Cursors.SizeWE;
                    }
                }
            }
            else {
                // Winding test: the signed angles that the corners TL, TR, BR, BL subtend at the
                // cursor are summed. The sum is about 2π in magnitude inside the outline and about
                // 0 outside. Only a sum within 0.1 of +2π sets ALL.
                double dAngle = 0.0;
                Vector2D p1 = new Vector2D((float)(pTL.X - pMouse.X), (float)(pTL.Y - pMouse.Y));
                Vector2D p2 = new Vector2D((float)(pTR.X - pMouse.X), (float)(pTR.Y - pMouse.Y));
                Vector2D p3 = new Vector2D((float)(pBR.X - pMouse.X), (float)(pBR.Y - pMouse.Y));
                Vector2D p4 = new Vector2D((float)(pBL.X - pMouse.X), (float)(pBL.Y - pMouse.Y));

                dAngle += Math.Atan2(Vector2D.Cross(p1, p2), Vector2D.Dot(p1, p2));
                dAngle += Math.Atan2(Vector2D.Cross(p2, p3), Vector2D.Dot(p2, p3));
                dAngle += Math.Atan2(Vector2D.Cross(p3, p4), Vector2D.Dot(p3, p4));
                dAngle += Math.Atan2(Vector2D.Cross(p4, p1), Vector2D.Dot(p4, p1));

                float fDeltaTheta = 0.1f;
                if ((dAngle > Math.PI * 2 - fDeltaTheta) && (dAngle < Math.PI * 2 + fDeltaTheta)) {
                    SidesMouseOver = MovementSides.ALL;
                    this.RealParent.Cursor = Cursors.SizeAll;
                }
                else if (this.RealParent.Cursor != Cursors.Default)
                    this.RealParent.Cursor = Cursors.Default;
            }
        }
        return false;
    }

    public override bool HandleMouseUp(System.Windows.Forms.MouseEventArgs e){
        if( e.Button == MouseButtons.Left ){
            // Only a click without a drag changes the selection, so ending a move or resize keeps
            // the current layer.
            if ((RealParent.MouseHasMovedSinceMouseDown) == false) {
                Vector3D vMousePosCamera, vMouseRayDirection;
                this.RealParent.theCamera.GetCameraRay( e.X , e.Y, out vMousePosCamera, out vMouseRayDirection);

                System.Collections.ArrayList subset;
                // subset holds the layers hit by the camera ray through the cursor; an empty
                // subset clears the selection.
                RealParent.World.TheGameClient.GetHabitatSelection(RealParent.World, vMousePosCamera, vMouseRayDirection, out subset);
                if (subset.Count == 0) {
                    WorldTerrain.SelectedLayer = null;
                } else
                    if (subset.Count == 1) {
                        // Only layers with no mask or a HabitatTextureMask are editable; a single
                        // hit of another kind leaves the selection unchanged.
                        if (((HabitatLayer)subset[0]).Mask == null ||
                            ((HabitatLayer)subset[0]).Mask is HabitatTextureMask) {
                            WorldTerrain.SelectedLayer = new HabitatLayerEditor((HabitatLayer)subset[0]);
                        }
                    }
                    else {
                        // Several hits become a context menu of layer names. The choice is looked
                        // up by name in HandleSelectionMenuClicked, so layers sharing a name
                        // resolve to whatever GetLayerByName returns.
                        ContextMenu kContext = new ContextMenu();
                        for (int i = 0; i < subset.Count; i++) {
                            if (((HabitatLayer)subset[i]).Mask == null ||
                                ((HabitatLayer)subset[i]).Mask is HabitatTextureMask) {
                                MenuItem kItem = new MenuItem(((HabitatLayer)subset[i]).Name);
                                kItem.Click += new EventHandler(HandleSelectionMenuClicked);
                                kContext.MenuItems.Add(kItem);
                            }
                        }
                        kContext.Show(RealParent, new Point(e.X, e.Y));
                    }
                 return true;
            }
        }
        return false;
    }

    private void HandleSelectionMenuClicked(object sender, System.EventArgs e) {
        // Unlike the single-hit path, this path also puts the new selection in the property
        // editor.
        WorldTerrain.SelectedLayer = new HabitatLayerEditor( WorldTerrain.GetLayerByName(((MenuItem)sender).Text) );
        MainForm.SetEditObject(WorldTerrain.SelectedLayer); 
    }

    public override bool HandleKeyDown(KeyEventArgs e) {
        if( e.KeyCode == Keys.Delete && WorldTerrain.SelectedLayer != null ){
            // The underlying layer is taken from the editor wrapper for removal, and then the
            // selection is cleared.
            HabitatLayer layer = WorldTerrain.SelectedLayer.Layer; 
            WorldTerrain.RemoveLayer( layer );
            WorldTerrain.SelectedLayer = null;
            this.RealParent.Refresh();
            return true;
        } else {
            return false;
        }
    }
    // -- Private stuffs

    [Flags]
    private enum MovementSides {
        /// <summary>
        /// Flags combine, so a corner is for example TOP|RIGHT = 0x5; ALL means move rather than
        /// resize.
        /// </summary>
        NONE   = 0x0000,
        TOP    = 0x0001,
        LEFT   = 0x0002,
        RIGHT  = 0x0004,
        BOTTOM = 0x0008,
        ALL    = 0x0010
    }

    private Vector3D m_kLastDownPos;
    private Vector2D m_kLastDownPosRot;
    private Vector2D m_kMouseDownOffset;

    /// <summary>
    /// Written only by the hover pass and copied into SidesMouseDragging on a left press, which
    /// keeps the drag's mode fixed until the next press.
    /// </summary>
    MovementSides SidesMouseOver = MovementSides.NONE;
    MovementSides SidesMouseDragging = MovementSides.NONE;
}
}
