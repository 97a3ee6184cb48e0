/*
 * View-panel widget for a single curve anchor. Its Position reads and writes the anchor's
 * Location3D, so dragging the widget moves the anchor. When it is the only selected widget, it
 * also draws and hit-tests the anchor's next and previous control points as green dots. TestHit
 * records which dot was hit, and the following OnMouseMove drags that control point instead of the
 * anchor. Selection changes send either the single selected anchor or this anchor's parent to the
 * main form's edit object.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belief.Math3D; 
using GartaRa.Tools.SLED.Data;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Controls {
public class CurveAnchorWidget : TeslaViewPanelWidget {

    /// <summary>
    /// Size is the anchor dot; ControlSize is the smaller dot drawn for each control point.
    /// </summary>
    public CurveAnchorWidget( CurveAnchor c ) {
        m_kAnchor = c;
        this.Size = new Size(15,15);
        this.ControlSize = new Size(10, 10);
    }

    public CurveAnchor Anchor {
        get {
            return m_kAnchor;
        }
    }

    public SLEDCamera TerrainCamera {
        get {  
            return (SLEDCamera)(this.RealParent.theCamera);
        }
    }


    /// <summary>
    /// After the base setter runs, a single selected widget puts its anchor in the property editor.
    /// Any other count, including zero, shows this anchor's parent instead.
    /// </summary>
    public override bool Selected
    {
        set {
            base.Selected = value;
            if( SelectedList.Count == 1 ){
                MainForm.SetEditObject( ((CurveAnchorWidget)SelectedList[0]).Anchor );
            } else {
                MainForm.SetEditObject( this.Anchor.Parent );
            }
        }
    }

    public override void Paint(TeslaCamera c, Graphics g) {
        Brush b = Selected ? Brushes.Yellow : Brushes.Red;
        g.FillEllipse( b, this.GetBounds(c) );

        if( Selected && SelectedList.Count == 1 ){
            g.FillEllipse( Brushes.Green, this.GetNextControlBounds(c) );

            g.FillEllipse( Brushes.Green, this.GetPreviousControlBounds(c) );
        }
    }

	public override bool TestHit(TeslaCamera c, Point p) {
        // Both flags are cleared on every test, so a control hit from an earlier test cannot
        // redirect a later drag.
        m_bPreviousControlSelected = m_bNextControlSelected = false;
        bool bHit = false;
        // Control dots are tested before the anchor body, and the next control before the previous
        // one, so where they overlap the earlier test wins.
        if( this.Selected && TeslaViewPanelWidget.SelectedList.Count == 1 ){
            bHit = this.GetNextControlBounds(c).Contains( p );
            if( bHit ){
                m_bNextControlSelected = true;
            } else {
                bHit = this.GetPreviousControlBounds(c).Contains( p );
                if( bHit ){
                    m_bPreviousControlSelected = true;
                } else {
                    bHit = base.TestHit (c, p);
                }
            }
        } else {
            bHit = base.TestHit (c, p);
        }
        return bHit;
    }
    
    public override void OnMouseMove(MouseEventArgs e, Point Delta) {
        if( e.Button == MouseButtons.Left ){
            Vector3D vPoint;
            // Nothing moves while the cursor is not over ground.
            if( this.TerrainCamera.GetGroundPoint( e.X, e.Y, out vPoint) ){
                if( m_bNextControlSelected ){
                    m_kAnchor.NextControl3D = vPoint;
                } else if( m_bPreviousControlSelected ){
                    m_kAnchor.PreviousControl3D = vPoint;
                } else {
                    // A body drag moves every selected widget by this widget's delta. An anchor at
                    // (10,0,5) dragged to (12,0,5) shifts each selected anchor by (2,0,0).
                    Vector3D vDelta = vPoint - this.Position;
                    foreach(CurveAnchorWidget w in TeslaViewPanelWidget.SelectedList){
                        w.Position = w.Position + vDelta;
                    }
                }
                this.RealParent.Refresh();
            }
        }
    }

    public override Vector3D Position {
        get { 
            return m_kAnchor.Location3D;
        }
        set {
            m_kAnchor.Location3D = value;
        }
    }

    public Size ControlSize {
        get {
            return m_kControlSize;
        }
        set {
            m_kControlSize = value;
        }
    }

    /// <summary>
    /// Returns a ControlSize box centred on the projected control point; with a 10x10 size the box
    /// starts 5 pixels left of and above the point.
    /// </summary>
    public Rectangle GetNextControlBounds( TeslaCamera c ){
        Point pScreenLoc = c.WorldToScreenPoint( m_kAnchor.NextControl3D );
        Rectangle bounds = new Rectangle( pScreenLoc, ControlSize );
        bounds.Offset(ControlSize.Width/-2, ControlSize.Height/-2);
        return bounds;
    }

    public Rectangle GetPreviousControlBounds( TeslaCamera c ){
        Point pScreenLoc = c.WorldToScreenPoint( m_kAnchor.PreviousControl3D );
        Rectangle bounds = new Rectangle( pScreenLoc, ControlSize );
        bounds.Offset(ControlSize.Width/-2, ControlSize.Height/-2);
        return bounds;
    }

    CurveAnchor m_kAnchor;
    Size m_kControlSize;
    bool m_bNextControlSelected = false;
    bool m_bPreviousControlSelected = false;
}
}
