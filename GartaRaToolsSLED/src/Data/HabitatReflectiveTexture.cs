/*
 * A reflection layer with no geometry or color of its own. Every size, position, angle, mode and
 * color property returns a fixed value and discards whatever is set, so edits through these
 * properties have no effect.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatReflectiveTexture : HabitatTexture
  {
    public override HabitatTexture Create()
    {
      return new HabitatReflectiveTexture();
    }

    public override void CreateRemote()
    {
      // When no client instance exists, nothing is created. Otherwise the remote object is created
      // and then queried straight away.
      if (GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance != null)
      {
        GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance.CreateRemoteObject(this);
        GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance.QueryRemoteObject(this);
      }
    }
    
    #region Properties
    //get the layer type for this obj
    public override HabitatLayer.HabitatType LayerType
    {
      get
      {
        return HabitatLayer.HabitatType.REFLECTION;
      }
    }

    public override Vector2D Size
    {
      get
      {
        return Vector2D.Zero;
      }

      // Ignoring the set keeps Size at zero, so editors that change Size leave this texture
      // unchanged.
      set
      {}
    }

    public override float Width
    {
      get
      {
        return 0.0f;
      }

      set
      {}
    }

    public override float Height
    {
      get 
      {
        return 0.0f;
      }

      set 
      {}
    }

    public override Vector2D Center
    {
      get
      {
        return Vector2D.Zero;
      }

      set
      {}
    }

    public override float Angle
    {
      get
      {
        return 0.0f;
      }
      set
      {}
    }

    public override int BlendMode
    {
      get
      {
        return 0;
      }
      set
      {
      }
    }

    public override int ClampMode
    {
      get
      {
        return 0;
      }
      set
      {}
    }

    public override Color4 Color
    {
      get
      {
        // Every channel is zero.
        return new Color4((byte)0,(byte)0,(byte)0,(byte)0);
      }
      set
      {}
    }

    public override BlendModes DisplayBlendMode
    {
      get
      {
        return BlendModes.NORMAL;
      }

      set
      {}
    }

    public override ClampModes DisplayClampMode
    {
      get
      {
        // Reports CLAMP_X_Y here while ClampMode reports 0.
        return ClampModes.CLAMP_X_Y;
      }
      set
      {}
    }

    public override float DisplayAngle
    {
      get
      {
        return 0.0f;
      }
      set
      {}
    }
    #endregion

    Vector2D m_kSize;
    Color4 m_kColor;
  }
}
