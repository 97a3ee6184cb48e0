/*
 * Gives a plain texture an animation speed, exposed as AnimationSpeed. Setting it calls Update,
 * and a template update pulls in the template's speed before the base class handles the rest.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
  public class HabitatAnimatedTexture : HabitatTexture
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
      return new HabitatAnimatedTexture();
    }

    protected override void HandleTemplateUpdated(object source, HabitatEventArgs e)
    {
      // The template must be a HabitatAnimatedTexture, or the cast throws.
      HabitatAnimatedTexture kAnimatedTexture = (HabitatAnimatedTexture)Template;
      m_kAnimationSpeed = kAnimatedTexture.AnimationSpeed;

      base.HandleTemplateUpdated(source, e);
    }

    Vector2D m_kAnimationSpeed;
  }
}
