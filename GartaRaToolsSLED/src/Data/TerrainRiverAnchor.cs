/*
 * Holds the editable data of one river curve anchor: a color, a left and a right width, and a
 * previous and a next control width for each side. Every setter stores the value first and then
 * calls UpdateRemote, so the new value is already in place when that call runs. The EditProperty
 * RemoteName on each property gives the name of its matching remote field.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
    public class TerrainRiverAnchor : CurveAnchor
    {
        [EditProperty(RemoteName = "Color")]
        public Color4 Color
        {
            get { return m_kColor; }
            set { m_kColor = value; UpdateRemote(); }
        }

        /// <summary>
        /// Overridden only to attach the EditProperty attribute. Both accessors defer to
        /// CurveAnchor, so whatever happens on set, including any remote update, is the base
        /// class's behaviour.
        /// </summary>
        [EditProperty(RemoteName = "Height")]
        public override float Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        [EditProperty(RemoteName = "LeftWidth")]
        public float LeftWidth
        {
            get { return m_fLeftWidth; }
            set { m_fLeftWidth = value; UpdateRemote(); }
        }

        /// <summary>
        /// The previous and next control widths are separate fields from LeftWidth and RightWidth,
        /// and setting one never changes the others.
        /// </summary>
        [EditProperty(RemoteName = "PreviousControlLeftWidth")]
        public float PreviousControlLeftWidth
        {
            get { return m_fPreviousControlLeftWidth; }
            set { m_fPreviousControlLeftWidth = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "NextControlLeftWidth")]
        public float NextControlLeftWidth
        {
            get { return m_fNextControlLeftWidth; }
            set { m_fNextControlLeftWidth = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "RightWidth")]
        public float RightWidth
        {
            get { return m_fRightWidth; }
            set { m_fRightWidth = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "PreviousControlRightWidth")]
        public float PreviousControlRightWidth
        {
            get { return m_fPreviousControlRightWidth; }
            set { m_fPreviousControlRightWidth = value; UpdateRemote(); }
        }

        [EditProperty(RemoteName = "NextControlRightWidth")]
        public float NextControlRightWidth
        {
            get { return m_fNextControlRightWidth; }
            set { m_fNextControlRightWidth = value; UpdateRemote(); }
        }

        /// <summary>
        /// Backing fields have no initial values, so widths start at 0 and the color at Color4's
        /// default until they are set.
        /// </summary>
        private Color4 m_kColor;
        private float m_fLeftWidth;
        private float m_fPreviousControlLeftWidth;
        private float m_fNextControlLeftWidth;
        private float m_fRightWidth;
        private float m_fPreviousControlRightWidth;
        private float m_fNextControlRightWidth;
    }
}
