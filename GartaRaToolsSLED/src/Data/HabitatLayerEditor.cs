/*
 * Wraps one layer for a property editor and sends position, size and rotation edits to its texture
 * mask if it has one, or else to the texture itself. It caches four corners of the unrotated box,
 * built from Center and Size. Setting a corner moves the whole box, and the Display corners rotate
 * the cached ones about the center for drawing.
 */
using System;
using GartaRa.Common.Controls;
using Belief.Math3D;
using GartaRa.Common.TypeEditors;

namespace GartaRa.Tools.SLED.Data
{
  //This class will encapsulate a layer and a mask
  //so that we may edit a layer in a group or the group
  //itself.
  public class HabitatLayerEditor
  {
    public HabitatLayerEditor(HabitatLayer l)
    {
      //first store the whole layer.
      m_kLayer = l;

      //then extract all its components
      if (l is HabitatGroup)
      {
        m_bGroup = true;
        m_kGroup = (HabitatGroup)l;
      }
      else if (l is HabitatTexture)
      {
        m_bTextureLayer = true;
        m_kTexture = (HabitatTexture)l;
      }

      if (l.Mask != null)
      {
        // Only a texture mask is edited here. Any other kind of mask is ignored, so a group then
        // has nothing geometric to edit.
        if (l.Mask is HabitatTextureMask)
        {
          m_bTextureMask = true;
          m_kMask = (HabitatTextureMask)l.Mask;
        }
      }

      // Corners are built once here. After that, only edits to Center or Size through this wrapper
      // rebuild them.
      UpdateCorners();
    }

    #region Editable API

    public HabitatLayer Layer
    {
      get 
      {
        return m_kLayer;
      }
    }

    [EditProperty()]
    public string Name
    {
      get
      {
        return m_kLayer.Name;
      }

      set
      {
        m_kLayer.Name = value;
      }
    }

    [EditProperty()]
    public int LayerNumber
    {
      get
      {
        return m_kLayer.Layer;
      }

      set
      {
        m_kLayer.Layer = value;
      }
    }

    [EditProperty()]
    public Vector2D Center
    {
      get
      {
        // The mask takes precedence over the texture. With neither, the getter reports zero, and
        // the setter changes nothing but still rebuilds the corners.
        if (m_bTextureMask)
        {
          return m_kMask.Center;
        }
        else if (m_bTextureLayer)
        {
          return m_kTexture.Center;
        }
        return Vector2D.Zero;
      }

      set
      {
        if (m_bTextureMask)
        {
          m_kMask.Center = value;
        }
        else if (m_bTextureLayer)
        {
          m_kTexture.Center = value;
        }

        UpdateCorners();
      }
    }

    [EditProperty()]
    public Vector2D Size
    {
      get
      {
        if (m_bTextureMask)
        {
          return m_kMask.Size;
        }
        else if (m_bTextureLayer)
        {
          return m_kTexture.Size;
        }
        return Vector2D.Zero;
      }

      set
      {
        if (m_bTextureMask)
        {
          m_kMask.Size = value;
        }
        else if (m_bTextureLayer)
        {
          m_kTexture.Size = value;
        }

        UpdateCorners();
      }
    }

    [EditProperty(Hidden = true)]
    public float Angle
    {
      get
      {
        if (m_bTextureMask)
        {
          return m_kMask.Angle;
        }
        else if (m_bTextureLayer)
        {
          return m_kTexture.Angle;
        }
        return 0.0f;
      }

      set
      {
        // Rotation doesn't touch the stored corners; only the Display corners depend on it.
        if (m_bTextureMask)
        {
          m_kMask.Angle = value;
        }
        else if (m_bTextureLayer)
        {
          m_kTexture.Angle = value;
        }
      }
    }

    [EditProperty(DisplayName="Angle")]
    public float DisplayAngle
    {
      get
      {
        // Angle is kept in radians and shown in degrees, so an Angle of π/2 shows as 90.
        return (Angle * 180.0f / (float)Math.PI);
      }

      set
      {
        Angle = (value * (float)Math.PI / 180.0f);
      }
    }

    #region Corners
    public Vector2D TopLeft
    {
      get
      {
        return m_kTopLeft;
      }

      set
      {
        // The dragged corner's offset moves the center by the same amount, and the Center setter
        // then rebuilds every corner from the new center. With center (5,5) and size (4,2), moving
        // TopLeft from (3,4) to (4,6) shifts the center to (6,7).
        Vector2D kDiff = value - m_kTopLeft;
        m_kTopLeft = value;
        Center += kDiff;
      }
    }

    public Vector2D DisplayTopLeft
    {
      get
      {
        // Rotates the stored corner by Angle, in radians, about the current center; the stored
        // corners themselves stay axis-aligned.
        return TopLeft.RotateAroundPoint(Angle, Center);
      }
    }

    public Vector2D TopRight
    {
      get
      {
        return m_kTopRight;
      }

      set
      {
        Vector2D kDiff = value - m_kTopRight;
        m_kTopRight = value;
        Center += kDiff;
      }
    }

    public Vector2D DisplayTopRight
    {
      get
      {
        return TopRight.RotateAroundPoint(Angle, Center);
      }
    }

    public Vector2D BottomRight
    {
      get
      {
        return m_kBottomRight;
      }

      set
      {
        Vector2D kDiff = value - m_kBottomRight;
        m_kBottomRight = value;
        Center += kDiff;
      }
    }

    public Vector2D DisplayBottomRight
    {
      get
      {
        return BottomRight.RotateAroundPoint(Angle, Center);
      }
    }

    public Vector2D BottomLeft
    {
      get
      {
        return m_kBottomLeft;
      }

      set
      {
        Vector2D kDiff = value - m_kBottomLeft;
        m_kBottomLeft = value;
        Center += kDiff;
      }
    }

    public Vector2D DisplayBottomLeft
    {
      get
      {
        return BottomLeft.RotateAroundPoint(Angle, Center);
      }
    }
    #endregion
    #endregion

    /// <summary>
    /// These axis-aligned corners are rebuilt by UpdateCorners. Because they are public, writes
    /// here skip the setters and last only until the next rebuild.
    /// </summary>
    public Vector2D m_kTopLeft;
    public Vector2D m_kTopRight;
    public Vector2D m_kBottomRight;
    public Vector2D m_kBottomLeft;

    public void UpdateCorners()
    {
      // Top-left and bottom-right come first because the other two corners read them. Center
      // (10,10) and Size (4,2) give top-left (8,9), bottom-right (12,11), bottom-left (8,11) and
      // top-right (12,9).
      m_kTopLeft = Center - Size * 0.5f;
      m_kBottomRight = Center + Size * 0.5f;
      m_kBottomLeft.x = TopLeft.x;
      m_kBottomLeft.y = BottomRight.y;

      m_kTopRight.x = BottomRight.x;
      m_kTopRight.y = TopLeft.y;
    }

    #region Data Members
    HabitatLayer m_kLayer;

    /// Bool toggles to deal with what Habitat structure we want to present
    /// through the editor...ideally we would have one instance ot the parameter class
    /// dedicated to the specific layer/layertype
    private bool m_bGroup = false;
    private HabitatGroup m_kGroup = null;

    private bool m_bTextureMask = false;
    private HabitatTextureMask m_kMask = null;

    private bool m_bTextureLayer = false;
    private HabitatTexture m_kTexture = null;
    #endregion
  }
}
