/*
 * Adds an animation speed to a specular flip raster texture, editable under the remote name
 * AnimationSpeed. Each set stores the vector and then calls Update.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatAnimatedSpecularFlipRasterTexture : HabitatSpecularFlipRasterTexture
  {
    [EditProperty(RemoteName = "AnimationSpeed")]
    public Vector2D AnimationSpeed
    {
      get
      {
        return m_kAnimationSpeed;
      }

      set
      {
        m_kAnimationSpeed = value;
        Update();
      }
    }

    public override HabitatTexture Create()
    {
      return new HabitatAnimatedSpecularFlipRasterTexture();
    }
    protected override void HandleTemplateUpdated(object source, HabitatEventArgs e)
    {
      HabitatAnimatedSpecularFlipRasterTexture kTemplate = (HabitatAnimatedSpecularFlipRasterTexture)Template;
      // Copied from the template before the base handler runs, so a template change overwrites any
      // speed set on this copy.
      m_kAnimationSpeed = kTemplate.AnimationSpeed;
      base.HandleTemplateUpdated(source, e);
    }

    Vector2D m_kAnimationSpeed;
  }
}
