/*
 * A habitat brush with an editable Density, 40 by default. The constructor assigns the field
 * rather than the property, so constructing the brush does not call UpdateRemote.
 */
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
    public class TerrainVegetationBrush : HabitatBrush
    {
        public TerrainVegetationBrush()
        {
            m_fDensity = 40f;
        }

        [EditProperty(RemoteName = "Density")]
        public float Density
        {
            get { return m_fDensity; }
            set { m_fDensity = value; UpdateRemote(); }
        }

        private float m_fDensity;
    }
}
