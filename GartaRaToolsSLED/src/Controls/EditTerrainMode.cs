/*
 * Tool mode that sculpts terrain height with a brush and shows a preview of the brush footprint. A
 * left press, and each left drag over ground, applies the brush at the ground point through the
 * SLED client and repaints. While the panel has focus, a temporary texture layer masked by the
 * brush image sits on the terrain and follows the cursor. The preview is created on focus, rebuilt
 * by mouse moves when missing, and removed when focus is lost.
 */
using System.Drawing;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Controls {
//--------------------------------------------------------------------------
// EditTerrainMode
//--------------------------------------------------------------------------
public class EditTerrainMode : GartaRa.Common.Controls.ViewPanel.ToolMode {

    public EditTerrainMode() {
    }

    public TeslaViewPanelSLED RealParent {
        get {
            return (TeslaViewPanelSLED)Parent;
        }
    }

    public TerrainHeightBrush Brush {
        get {
            return m_kBrush;
        }
        set {
            m_kBrush = value;
        }
    }

    public override bool HandleMouseDown( MouseEventArgs e ){
        // Left presses return true even when no brush is set or the click misses the ground.
        if( e.Button == MouseButtons.Left ){

            if( Brush != null ){
                Vector3D vDownPos;
                if( ((SLEDCamera)RealParent.theCamera).GetGroundPoint(e.X, e.Y, out vDownPos) ){

                    TeslaClientSLED.SLEDInstance.ApplyHeightBrush( RealParent.World.Terrain, Brush, vDownPos.x, vDownPos.z );
                    RealParent.Refresh();
                }
            }

            return true;
        }

        return false;
    }

    public override bool HandleMouseMove( MouseEventArgs e, Point delta ){ 
        Vector3D ptCursorPos;
        bool bOnGround = ((SLEDCamera)RealParent.theCamera).GetGroundPoint(e.X, e.Y, out ptCursorPos);
        
        if( e.Button == MouseButtons.Left ){              
            
            if( Brush != null && bOnGround ){
                TeslaClientSLED.SLEDInstance.ApplyHeightBrush( RealParent.World.Terrain, Brush, ptCursorPos.x, ptCursorPos.z );
                RealParent.Refresh();
            }
            // The preview follows the cursor; if no preview exists yet, one is built instead.
            if (m_kTextureMask != null) {
                m_kTextureMask.Center = new Vector2D(ptCursorPos.x, ptCursorPos.z);
                m_kDummyLayer.Center = new Vector2D(ptCursorPos.x, ptCursorPos.z);
            } else {
                CreateDummyLayer();
            }
            return true;
        } else {
            if (m_kTextureMask != null) {
                m_kTextureMask.Center = new Vector2D(ptCursorPos.x, ptCursorPos.z);
                m_kDummyLayer.Center = new Vector2D(ptCursorPos.x, ptCursorPos.z);
                RealParent.Refresh();
            } else {
                CreateDummyLayer();
            }
            // Moves without the left button only update the preview and return false, which leaves
            // the event to other handlers.
            return false;
        }
    }

    public override void HandleGotFocus() {
        CreateDummyLayer();
    }

    public override void HandleLostFocus() {
        DestroyDummyLayer();
    }

    /// <summary>
    /// Any existing preview is destroyed first, so at most one dummy layer from this mode is on the
    /// terrain. Nothing is built without a brush. When the mask's TextureName for the brush image
    /// is empty, the mask is dropped and later mouse moves try again.
    /// </summary>
    public void CreateDummyLayer() {

        if (m_kDummyLayer != null)
            DestroyDummyLayer();

        if (m_kBrush != null) {
            m_kTextureMask = new HabitatTextureMask();
            m_kTextureMask.Filename = Brush.ImagePath;
            if (m_kTextureMask.TextureName != "") {
                m_kTextureMask.Size = new Vector2D(Brush.WorldSizeX, Brush.WorldSizeZ);
                m_kTextureMask.CreateRemote();

                m_kDummyLayer = new HabitatTexture();
                m_kDummyLayer.Filename = Brush.ImagePath;
                m_kDummyLayer.CreateRemote();
                // Gives the preview the highest possible layer index.
                m_kDummyLayer.Layer = int.MaxValue;
                m_kDummyLayer.Mask = m_kTextureMask;
                m_kDummyLayer.Size = new Vector2D(Brush.WorldSizeX, Brush.WorldSizeZ);
                RealParent.World.Terrain.AddLayer(m_kDummyLayer);
            } else {
                m_kTextureMask = null;
            }
        }
    }
    /// <summary>
    /// Removing the layer and clearing both references lets the next focus or mouse move build a
    /// fresh preview.
    /// </summary>
    public void DestroyDummyLayer() {
        if (m_kDummyLayer != null) {
            RealParent.World.Terrain.RemoveLayer(m_kDummyLayer);
            m_kDummyLayer = null;
            m_kTextureMask = null;
        }
    }

    #region Private Attributes
    private TerrainHeightBrush m_kBrush = null;
    private HabitatTexture m_kDummyLayer = null;
    private HabitatTextureMask m_kTextureMask = null;
    #endregion
}
}
