/*
 * Widget mode for editing the anchors of a curve owner in the view panel. Setting Owner removes
 * every CurveAnchorWidget from the world and adds one widget per anchor of the new owner, which
 * keeps the widgets in step with the owner's anchor list. A right-button release with no current
 * widget creates an anchor at the ground point under the cursor. Delete removes the selected
 * widgets together with their anchors. Painting joins consecutive anchors with red lines before
 * the base draws the widgets.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Controls {
public class CurveAnchorEditMode : WidgetMode {

    public CurveAnchorEditMode() {
    }

    /// <summary>
    /// Limits the base widget handling to CurveAnchorWidget; the setter ignores assignments.
    /// </summary>
    public override Type WidgetFilter {
        get { 
            return typeof(CurveAnchorWidget); 
        }
        set {
        }
    }

    public GameWorld TerrainWorld { 
        get { 
            return (GameWorld)(this.RealParent.TeslaWorld);
        }
    }

    public SLEDCamera TerrainCamera {
        get {  
            return (SLEDCamera)(this.RealParent.theCamera);
        }
    }

    public ICurveAnchorOwner Owner {
        get {
            return m_kOwner;
        }
        set {
            // The loop walks a copy because Widgets is changed inside it.
            ArrayList lstWidgetsToRemove = new ArrayList(this.RealParent.TeslaWorld.Widgets);
            foreach(TeslaViewPanelWidget w in lstWidgetsToRemove){
                if( w is CurveAnchorWidget ){
                    // Not through Selected, whose setter would put the old owner back in the property grid.
                    TeslaViewPanelWidget.SelectedList.Remove( w );
                    this.RealParent.TeslaWorld.Widgets.Remove( (CurveAnchorWidget)w );
                }
            }
            m_kOwner = value;
            if( m_kOwner != null ){
                foreach(CurveAnchor c in m_kOwner.AnchorCollection){
                    this.RealParent.TeslaWorld.Widgets.Add( 
                        new CurveAnchorWidget(c)
                    );
                }
            }
        }
    }

    public override bool HandleMouseUp(MouseEventArgs e) {
        bool bHandled = base.HandleMouseUp (e);
        // Base handling runs first. A right release with no current widget and an owner set is
        // turned into an anchor insert and consumes the event.
        if( e.Button == MouseButtons.Right && m_kCurrentWidget == null && Owner != null ){
            CurveAnchor newAnchor = Owner.CreateAnchor();
            if( TeslaViewPanelWidget.SelectedList.Count == 1 ){
                // With exactly one widget selected, the new anchor goes right after that widget's
                // anchor, so a selection at index 2 inserts at 3. Otherwise the new anchor is
                // appended.
                int index = Owner.AnchorCollection.IndexOf( ((CurveAnchorWidget)TeslaViewPanelWidget.SelectedList[0]).Anchor );
                Owner.InsertAnchor(index+1, newAnchor);
            } else {
                Owner.AddAnchor(newAnchor);
            }
            CurveAnchorWidget newWidget = new CurveAnchorWidget(newAnchor);

            this.RealParent.TeslaWorld.Widgets.Add( newWidget );
            Vector3D vPoint; 
            this.TerrainCamera.GetGroundPoint(e.X, e.Y, out vPoint);
            newWidget.Position = vPoint;

            // The new widget becomes the only selection, so through the widget's Selected setter
            // its anchor is shown in the property editor.
            TeslaViewPanelWidget.UnselectAll();
            newWidget.Selected = true;
            this.RealParent.Refresh();
            return true;
        }
        return bHandled;
    }

    public override bool HandleKeyDown(KeyEventArgs e) {
        if( (Keys)e.KeyData == Keys.Delete ){
            // The loop walks a copy, because deselecting and removing widgets may change the
            // selection list.
            ArrayList lstSelectedWidgets = new ArrayList (TeslaViewPanelWidget.SelectedList);
            foreach(CurveAnchorWidget w in lstSelectedWidgets){
                // Each widget is deselected and taken out of the world, and its anchor is removed
                // from the owner, which keeps both lists aligned.
                w.Selected = false;                
                this.RealParent.TeslaWorld.Widgets.Remove( w );
                Owner.RemoveAnchor(w.Anchor);
            }
            this.RealParent.Refresh();
            return true;
        } else {
            return false;
        }
    }

    public override void HandlePaint(PaintEventArgs e) {
        if( Owner != null ){
            // Draws Count-1 straight segments between neighbouring anchor locations; with zero or
            // one anchor nothing is drawn.
            for(int i = 0; i < Owner.AnchorCollection.Count-1; i++){
                CurveAnchor anchor1 = (CurveAnchor)Owner.AnchorCollection[i];
                CurveAnchor anchor2 = (CurveAnchor)Owner.AnchorCollection[i+1];
                Point anchorPoint1 = this.RealParent.theCamera.WorldToScreenPoint(anchor1.Location3D);
                Point anchorPoint2 = this.RealParent.theCamera.WorldToScreenPoint(anchor2.Location3D);

                e.Graphics.DrawLine( Pens.Red, anchorPoint1, anchorPoint2);
            }
        }
        base.HandlePaint (e);
    }

    ICurveAnchorOwner m_kOwner;
}
}
