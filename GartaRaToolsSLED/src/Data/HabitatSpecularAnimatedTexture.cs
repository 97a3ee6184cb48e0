/*
 * An animated texture with a mask texture name and a mask size, starting in additive blending.
 * Both values call Update when set and are copied from the template when it changes. The name
 * setter keeps only the file stem of a path.
 */
using System;
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatSpecularAnimatedTexture : HabitatAnimatedTexture
  {
    public HabitatSpecularAnimatedTexture()
    {
      // Set through the display property in the constructor, so each new instance starts additive
      // until edited.
      DisplayBlendMode = BlendModes.ADDITIVE;
    }

    [EditProperty(RemoteName = "TextureMaskName", Editor = typeof(FileEditor))]
    public string TextureMaskName
    {
      get
      {
        return m_sTextureMaskName;
      }

      // Only a path that has a backslash (or slash) and after it a period changes the name, keeping the file
      // stem: "a\\b.tga" gives "b". Update runs either way.
      set
      {
        int iSlash = value.LastIndexOfAny(new char[] { '\\', '/' });
        if (iSlash > -1)
        {
          int iPeriod = value.LastIndexOf('.');
          if (iPeriod > iSlash)
          {
            // For tex\sky.v2.dds the separator is at 3 and the last period at 10, giving
            // Substring(4, 6), which is "sky.v2". A period found only in a folder name, as in
            // a.b\c, keeps the old name.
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
      return new HabitatSpecularAnimatedTexture();
    }
    protected override void HandleTemplateUpdated(object source, HabitatEventArgs e)
    {
      HabitatSpecularAnimatedTexture kTemplate = (HabitatSpecularAnimatedTexture)Template;
      m_kTextureMaskSize = kTemplate.TextureMaskSize;
      m_sTextureMaskName = kTemplate.TextureMaskName;
      base.HandleTemplateUpdated(source, e);
    }

    string m_sTextureMaskName;

    Vector2D m_kTextureMaskSize;
  }
}
