/*
 * After each object query, keeps a list of those of the file's objects that are
 * HabitatVegetationLayer instances.
 */
using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
    public class TerrainVegetationFile : TerrainObjectFile
    {
        /// <summary>
        /// Null until OnObjectQueried has run once.
        /// </summary>
        public ICollection VegetationLayers
        {
            get { return m_kVegetationLayers; }
        }

        public override void OnObjectQueried()
        {
            base.OnObjectQueried();

            // Rebuilt from nothing on every query, so layers that are no longer in Objects drop
            // out of the list.
            m_kVegetationLayers = new ArrayList();

            foreach (object o in Objects.Children)
            {
                if (o is HabitatVegetationLayer)
                {
                    m_kVegetationLayers.Add(o);
                }
            }
        }

        private ArrayList m_kVegetationLayers; // HabitatVegetationLayer
    }
}
