/*
 * Base tool mode for editing terrain layers in the SLED view panel. While pushed, it listens to
 * the terrain's SelectionChanged event and repaints the panel on each change. Each paint projects
 * the selected layer's four display corners onto the ground, converts them to screen points, draws
 * a yellow outline and stores those screen corners for derived modes to hit-test. HandlePushed
 * must run before HandlePaint or HandlePopped, because both use the terrain reference it caches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Controls {
public class BaseEnvironmentMode : GartaRa.Common.Controls.ViewPanel.ToolMode {
    public BaseEnvironmentMode() {
        // One delegate instance is kept so that HandlePopped removes exactly the handler that
        // HandlePushed added.
        m_kHabitatEventDelegate = new HabitatEventHandler(HandleSelectionChanged);
    }

    public TeslaViewPanelSLED RealParent {
        get {
            return (TeslaViewPanelSLED)Parent;
        }
    }

    public Terrain WorldTerrain {
        get {
            return m_kWorldTerrain;
        }
    }

    public HabitatTemplate Template {
        get {
            return m_kTemplate;
        }
        set{
            m_kTemplate = value;
        }
    }

    public HabitatTextureMask Mask {
        get {
            return m_kMask;
        }
        set {
            m_kMask = value;
        }
    }

    public override void HandlePushed() {
        m_kWorldTerrain = this.RealParent.World.Terrain;
        m_kWorldTerrain.SelectionChanged += m_kHabitatEventDelegate;
    }

    public override void HandlePopped()
    {
        // Unsubscribing before the reference is dropped stops the terrain from refreshing this
        // panel after the mode is gone.
        m_kWorldTerrain.SelectionChanged -= m_kHabitatEventDelegate;
        m_kWorldTerrain = null;
    }

    public override void HandlePaint(System.Windows.Forms.PaintEventArgs e) {
        if (this.WorldTerrain.SelectedLayer != null) {
            Vector2D tl = this.WorldTerrain.SelectedLayer.DisplayTopLeft;
            Vector2D tr = this.WorldTerrain.SelectedLayer.DisplayTopRight;
            Vector2D bl = this.WorldTerrain.SelectedLayer.DisplayBottomLeft;
            Vector2D br = this.WorldTerrain.SelectedLayer.DisplayBottomRight;

            Vector3D v = new Vector3D(tl.x, 0, tl.y);
            // v is passed by ref with y reset to 0, so GetGroundHeight can adjust it before the
            // point is projected to screen; each corner reuses the same vector.
            this.RealParent.World.GetGroundHeight(ref v); 
            pTL = this.RealParent.theCamera.WorldToScreenPoint(v);

            v.x = br.x; v.y = 0; v.z = br.y;
            this.RealParent.World.GetGroundHeight(ref v); 
            pBR = this.RealParent.theCamera.WorldToScreenPoint(v);

            v.x = tr.x; v.y = 0; v.z = tr.y;
            this.RealParent.World.GetGroundHeight(ref v); 
            pTR = this.RealParent.theCamera.WorldToScreenPoint(v);

            v.x = bl.x; v.y = 0; v.z = bl.y;
            this.RealParent.World.GetGroundHeight(ref v); 
            pBL = this.RealParent.theCamera.WorldToScreenPoint(v);

            // The four corner fields are written as a side effect of painting, and
            // HabitatEditMode's hover test reads the values left by the last paint.
            e.Graphics.DrawLine(Pens.Yellow, pTL, pTR);
            e.Graphics.DrawLine(Pens.Yellow, pTR, pBR);
            e.Graphics.DrawLine(Pens.Yellow, pBR, pBL);
            e.Graphics.DrawLine(Pens.Yellow, pBL, pTL);
        }
    }

    private void HandleSelectionChanged(object sender, HabitatEventArgs e) {
        this.RealParent.Refresh();
    }
    
    /// <summary>
    /// Gives the perpendicular distance from pTest to the line through p1 and p2. u is the
    /// projection parameter and ptInt is the foot of the perpendicular. u is not clamped to 0..1,
    /// so the line is treated as infinite. Example: p1=(0,0), p2=(10,0), pTest=(3,4) gives u=0.3,
    /// ptInt=(3,0) and a distance of 4.
    /// </summary>
    protected float DistanceFromLine(Point p1, Point p2, Point pTest) {
        PointF pt1 = new PointF(p1.X, p1.Y);
        PointF pt2 = new PointF(p2.X, p2.Y);
        PointF pt  = new PointF(pTest.X, pTest.Y);
        
        float u = (((pt.X - pt1.X) * (pt2.X - pt1.X)) + ((pt.Y - pt1.Y) * (pt2.Y - pt1.Y))) / 
                ((pt2.X - pt1.X) * (pt2.X - pt1.X) + (pt2.Y - pt1.Y) * (pt2.Y - pt1.Y));
        
        PointF ptInt = new PointF(pt1.X + u * (pt2.X - pt1.X), pt1.Y + u * (pt2.Y - pt1.Y));
        
        float d = (pt.X - ptInt.X) * (pt.X - ptInt.X) + (pt.Y - ptInt.Y) * (pt.Y - ptInt.Y);
        d = (float)Math.Sqrt(d);

        return d;
    }
	
    private Terrain m_kWorldTerrain; 

    HabitatEventHandler m_kHabitatEventDelegate;

    HabitatTemplate m_kTemplate;
    HabitatTextureMask m_kMask;

    /// <summary>
    /// Screen-space corners of the selected layer as of the last HandlePaint; no paint updates them
    /// while no layer is selected.
    /// </summary>
    protected Point pTL, pTR, pBL, pBR;
}
}
