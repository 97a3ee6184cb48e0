/*
 * A plain texture with a mask texture name and a mask size, set to additive blending on creation.
 * Each set calls Update, and a template change copies both mask values from the template before
 * the base handler runs.
 */
using System;
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatSpecularTexture : HabitatTexture
  {
    public HabitatSpecularTexture()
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

      // Keeps only the file stem of a path that has a backslash (or slash) and after it a period; other input
      // keeps the old name, and Update still runs.
      set
      {
        int iSlash = value.LastIndexOfAny(new char[] { '\\', '/' });
        if (iSlash > -1)
        {
          int iPeriod = value.LastIndexOf('.');
          if (iPeriod > iSlash)
          {
            // The stem runs from after the last separator up to the last period. For maps/rock.dds
            // the separator is at 4 and the period at 9, so Substring(5, 4) gives "rock".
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
      return new HabitatSpecularTexture();
    }
    protected override void HandleTemplateUpdated( object source, HabitatEventArgs e )
    {
      HabitatSpecularTexture kTemplate = (HabitatSpecularTexture)Template;
      m_kTextureMaskSize = kTemplate.TextureMaskSize;
      m_sTextureMaskName = kTemplate.TextureMaskName;
      base.HandleTemplateUpdated(source, e);
    }

    /// <summary>
    /// Holds null until a usable path is set, and copying from the template can put null back.
    /// </summary>
    string m_sTextureMaskName;

    Vector2D m_kTextureMaskSize;
  }
}
