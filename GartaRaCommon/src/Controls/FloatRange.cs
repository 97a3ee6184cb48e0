/*
 * Holds an editable float interval whose Min and Max setters keep Min no greater than Max and,
 * when a clamp range is set, keep both values inside the clamp's bounds. Each setter corrects the
 * value first and then calls UpdateRemote.
 */
using System.Xml.Serialization;
using System.Windows.Forms;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Common.Controls
{
    public class FloatRange : GenericPropertyHolder
    {
        /// <summary>
        /// Starts at 0 to 1e+06 under the given clamp; these defaults are not checked against the
        /// clamp.
        /// </summary>
        public FloatRange(FloatRange clamp)
            : base()
        {
            m_fMax = 1e+06f;
            m_fMin = 0.0f;
            m_kClamp = clamp;
        }

        /// <summary>
        /// Max comes before min in the parameter list; both are stored as given, with no clamping
        /// or ordering.
        /// </summary>
        public FloatRange(float fMax, float fMin, FloatRange clamp)
        {
            m_fMax = fMax;
            m_fMin = fMin;
            m_kClamp = clamp;
        }

        public FloatRange()
        {
            m_fMin = 0.0f;
            m_fMax = 1e+06f;
            m_kClamp = null;
        }

        [EditProperty(RemoteName = "Max")]
        public float Max
        {
            get { return m_fMax; }
            set
            {
                if (m_kClamp != null)
                {
                    // The clamp is applied before the order check: with clamp Max 100 and Min at
                    // 20, setting 150 stores 100, and setting 10 stores 20.
                    m_fMax = value <= m_kClamp.Max ? value : m_kClamp.Max;
                }
                else
                {
                    m_fMax = value;
                }
                if (m_fMax < m_fMin)
                {
                    m_fMax = m_fMin;
                }

                UpdateRemote();
            }
        }

        [EditProperty(RemoteName = "Min")]
        public float Min
        {
            get { return m_fMin; }
            set
            {
                if (m_kClamp != null)
                {
                    // This mirrors Max: with clamp Min 5 and Max at 50, setting 2 stores 5, and
                    // setting 80 stores 50.
                    m_fMin = value >= m_kClamp.Min ? value : m_kClamp.Min;
                }
                else
                {
                    m_fMin = value;
                }
                if (m_fMin > m_fMax)
                {
                    m_fMin = m_fMax;
                }

                UpdateRemote();
            }
        }

        [EditProperty(RemoteName = "Clamp")]
        public FloatRange Clamp
        {
            get { return m_kClamp; }
            // A new clamp does not change the current values; it only applies to later writes of
            // Min or Max.
            set { m_kClamp = value; }
        }

        public override string ToString()
        {
            return this.Min + "-" + this.Max;
        }

        private float m_fMax;
        private float m_fMin;
        private FloatRange m_kClamp;

    }
}
