/*
 * Holds an editable whole-number interval with the same rules as FloatRange: a clamp range, when
 * set, bounds each new value first, then Min and Max are kept in order, and UpdateRemote is called
 * after every write.
 */
using System.Xml.Serialization;
using System.Windows.Forms;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Common.Controls
{
    public class IntRange : GenericPropertyHolder
    {
        /// <summary>
        /// The defaults are 0 and 2097152 whatever the clamp; nothing is checked until Min or Max
        /// is next set.
        /// </summary>
        public IntRange(IntRange clamp)
            : base()
        {
            m_iMin = 0;
            m_iMax = 2097152;
            m_kClamp = clamp;
        }

        /// <summary>
        /// Max comes before min in the parameter list, and no clamping or ordering is applied.
        /// </summary>
        public IntRange(int iMax, int iMin, IntRange clamp)
        {
            m_iMax = iMax;
            m_iMin = iMin;
            m_kClamp = clamp;
        }

        public IntRange()
        {
            m_iMax = 2097152;
            m_iMin = 0;
            m_kClamp = null;
        }

        [EditProperty(RemoteName = "Max")]
        public int Max
        {
            get { return m_iMax; }
            set
            {
                if (m_kClamp != null)
                {
                    // With a clamp of 0..1000 and Min at 40, setting 5000 stores 1000, and setting
                    // 10 stores 40.
                    m_iMax = value <= m_kClamp.Max ? value : m_kClamp.Max;
                }
                else
                {
                    m_iMax = value;
                }
                if (m_iMax < m_iMin)
                {
                    m_iMax = m_iMin;
                }

                UpdateRemote();
            }
        }

        [EditProperty(RemoteName = "Min")]
        public int Min
        {
            get { return m_iMin; }
            set
            {
                if (m_kClamp != null)
                {
                    m_iMin = value >= m_kClamp.Min ? value : m_kClamp.Min;
                }
                else
                {
                    m_iMin = value;
                }
                // The order check runs after clamping, so Min can end up equal to Max but never
                // above it.
                if (m_iMin > m_iMax)
                {
                    m_iMin = m_iMax;
                }

                UpdateRemote();
            }
        }

        [EditProperty(RemoteName = "Clamp")]
        public IntRange Clamp
        {
            get { return m_kClamp; }
            // Setting a new clamp leaves the current values as they are.
            set { m_kClamp = value; }
        }

        public override string ToString()
        {
            return this.Min + "-" + this.Max;
        }

        private int m_iMax;
        private int m_iMin;
        private IntRange m_kClamp;

    }
}
