/*
 * Extends a flip raster texture with a two-component animation speed that the edit panel sets and
 * reads under the remote name AnimationSpeed. Setting it stores the value and then calls Update.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
    public class HabitatAnimatedFlipRasterTexture : HabitatFlipRasterTexture
    {
        Vector2D m_kAnimationSpeed;

        [EditProperty(RemoteName = "AnimationSpeed")]
        public Vector2D AnimationSpeed
        {
            get { return m_kAnimationSpeed; }
            set { m_kAnimationSpeed = value; Update(); }
        }

        public override HabitatTexture Create()
        {
            return new HabitatAnimatedFlipRasterTexture();
        }

        protected override void HandleTemplateUpdated(object source, HabitatEventArgs e)
        {
            HabitatAnimatedFlipRasterTexture kAnimated = (HabitatAnimatedFlipRasterTexture)Template;

            // The template's speed replaces the local one before the base handler runs, so a
            // linked copy always follows its template's speed.
            m_kAnimationSpeed = kAnimated.AnimationSpeed;

            base.HandleTemplateUpdated(source, e);
        }
    }
}
