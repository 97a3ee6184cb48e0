using System;
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
  /// <summary>
  /// Flip raster texture with a specular mask, shown additively by default.
  /// </summary>
  public class HabitatSpecularFlipRasterTexture : HabitatFlipRasterTexture
  {
    public HabitatSpecularFlipRasterTexture()
    {
      DisplayBlendMode = BlendModes.ADDITIVE;
    }
        
    [EditProperty(RemoteName = "TextureMaskName", Editor = typeof(FileEditor))]
    public string TextureMaskName
    {
      get
      {
        return m_sTextureMaskName;
      }

      // Only a path that has a backslash (or slash) and after it a period changes the stored name, keeping just
      // the file stem: "maps\\rock.dds" gives "rock". Anything else leaves the old name, but
      // Update still runs.
      set
      {
        int iSlash = value.LastIndexOfAny(new char[] { '\\', '/' });
        if (iSlash > -1)
        {
          int iPeriod = value.LastIndexOf('.');
          if (iPeriod > iSlash)
          {
            m_sTextureMaskName = value.Substring(iSlash + 1, (iPeriod - iSlash) - 1);
          }
        }

        Update();
      }
    }

    [EditProperty(RemoteName = "TextureMaskSize")]
    public Vector2D TextureMaskSize
    {
      get
      {
        return m_kTextureMaskSize;
      }

      set
      {
        m_kTextureMaskSize = value;
        Update();
      }
    }

    public override HabitatTexture Create()
    {
      return new HabitatSpecularFlipRasterTexture();
    }
    /// <summary>
    /// Mask fields are copied straight from the template, skipping the setters, so the name is not
    /// parsed again and Update is not called twice before the base handler runs.
    /// </summary>
    protected override void HandleTemplateUpdated(object source, HabitatEventArgs e)
    {
      HabitatSpecularFlipRasterTexture kTemplate = (HabitatSpecularFlipRasterTexture)Template;
      m_kTextureMaskSize = kTemplate.TextureMaskSize;
      m_sTextureMaskName = kTemplate.TextureMaskName;
      base.HandleTemplateUpdated(source, e);
    }

    string m_sTextureMaskName = string.Empty;

    Vector2D m_kTextureMaskSize = Vector2D.Zero;
  }
}
