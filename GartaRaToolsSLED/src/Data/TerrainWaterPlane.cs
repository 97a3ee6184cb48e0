/*
 * Water plane settings: a height, a color and an image path, each stored and then followed by an
 * UpdateRemote call when set.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
    public class TerrainWaterPlane : HabitatOwner
    {
        /// <summary>
        /// Edited with TerrainHeightEditor. ImagePath, unlike TerrainShoreEffect.Filename, is
        /// stored exactly as given, with no lowercasing and no derived texture name.
        /// </summary>
        [EditProperty(RemoteName = "Height", Editor = typeof(GartaRa.Tools.SLED.Controls.TerrainHeightEditor))]
        public float Height
        {
            get { return m_fHeight; }
            set { m_fHeight = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "Color")]
        public Color4 Color
        {
            get { return m_kColor; }
            set { m_kColor = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "ImagePath", Editor = typeof(FileEditor))]
        public string ImagePath
        {
            get { return m_sImagePath; }
            set { m_sImagePath = value; UpdateRemote(); }
        }

        private float m_fHeight;
        private Color4 m_kColor;
        private string m_sImagePath;
    }
}
