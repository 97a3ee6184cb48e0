using System.Collections;

using GartaRa.Common;
using GartaRa.Common.Utils;

using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// This class handles creating a series of points along a bezier curve.
    /// </summary>
    public class GameBezierCurve
    {

        // Beginning of the curve
        private Vector3D m_kStart;

        // Direction of curve at beginning
        private Vector3D m_kStartDirection;

        // How strong the starting tangent is
        private float m_fStartVelocity=200;

        // End of the curve
        private Vector3D m_kEnd;

        // Direction of the curve at end
        private Vector3D m_kEndDirection;

        // How strong the ending tangent is
        private float m_fEndVelocity=200;

        private Color4 m_kStartColor;
        private Color4 m_kEndColor;

        private ArrayList m_kGameLines;
        private GameLineGroup m_kGameLineGroup;

        private Vector3D m_kEndControl;
        private Vector3D m_kStartControl;

        /// <summary>
        /// Each redraw builds exactly this many line segments.
        /// </summary>
        private static int ms_iDivisions = 100;

        #region Properties
        public float StartVelocity
        {
            get { return m_fStartVelocity; }
            set { m_fStartVelocity = value; }
        }

        public float EndVelocity
        {
            get { return m_fEndVelocity; }
            set { m_fEndVelocity = value; }
        }

        public Vector3D Start
        {
            get { return m_kStart; }
            set { m_kStart = value; }
        }

        public Vector3D StartDirection
        {
            get { return m_kStartDirection; }
            set { m_kStartDirection = value; }
        }

        public Vector3D End
        {
            get { return m_kEnd; }
            set { m_kEnd = value; }
        }

        public Vector3D EndDirection
        {
            get { return m_kEndDirection; }
            set { m_kEndDirection = value; }
        }

        public Color4 StartColor
        {
            get { return m_kStartColor; }
            set { m_kStartColor = value; }
        }

        public Color4 EndColor
        {
            get { return m_kEndColor; }
            set { m_kEndColor = value; }
        }

        #endregion

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="kGroup"></param>
        public GameBezierCurve(GameLineGroup kGroup)
        {
            m_kGameLineGroup = kGroup;
            m_kGameLines = new ArrayList();
        }

        /// <summary>
        /// Removes all lines of this curve.
        /// </summary>
        public void CleanUp(bool bForceUpdate)
        {
            foreach (GameLine kLine in m_kGameLines)
            {
                m_kGameLineGroup.DeleteLine(kLine);
            }
            m_kGameLines.Clear();

            if (bForceUpdate)
                m_kGameLineGroup.Update();
        }

        /// <summary>
        /// This draws the bezier curve.
        /// </summary>
        public void Update(bool bForceUpdate)
        {
            // Every redraw throws away all previous segments and creates new ones, so segment IDs
            // change on each update.
            foreach (GameLine kLine in m_kGameLines)
            {
                m_kGameLineGroup.DeleteLine(kLine);
            }
            m_kGameLines.Clear();

            // The control points depend on the current ends, directions and velocities, so they
            // are recomputed before sampling.
            CalculateStartControlPoint();
            CalculateEndControlPoint();

            float fDt = 1.0f / ms_iDivisions;

            Vector3D kLastPoint = m_kStart;
            Color4 kLastColor = m_kStartColor;

            for (int i = 0; i < ms_iDivisions; i++)
            {
                Vector3D kPt;
                Color4 kColor;
                // The last segment ends exactly at End with EndColor, avoiding float drift from
                // 100 × 0.01.
                if (i < ms_iDivisions - 1)
                {
                    // With 100 divisions, segment i ends at (i+1)/100; segment 0 ends at 0.01, and
                    // the colour at 0.01 is 99% start plus 1% end.
                    float fRt = (i + 1)*fDt;
                    kPt = CalcPoint(fRt);
                    kColor = m_kStartColor*(1 - fRt) + m_kEndColor*fRt;
                }                    
                else
                {
                    kPt = m_kEnd;
                    kColor = m_kEndColor;
                }                    

                GameLine kLine = m_kGameLineGroup.AddLine();
                kLine.Start = kLastPoint;
                kLine.End = kPt;
                kLine.StartColor = kLastColor;
                kLine.EndColor = kColor;
                kLine.Update();
                m_kGameLines.Add(kLine);
                kLastPoint = kPt;
                kLastColor = kColor;
            }

            if (bForceUpdate)
                m_kGameLineGroup.Update();
        }

        /// <summary>
        /// Calculates the control point near the end of the curve.
        /// </summary>
        private void CalculateEndControlPoint()
        {
            // The end control point sits behind the end along its direction, so the curve arrives
            // travelling along EndDirection; with velocity 200 and a unit direction it lies 200
            // units back.
            m_kEndControl = m_kEnd - m_kEndDirection * m_fEndVelocity;
        }

        /// <summary>
        /// Calculates the control point near the start of the curve.
        /// </summary>
        private void CalculateStartControlPoint()
        {
            m_kStartControl = m_kStart + m_kStartDirection * m_fStartVelocity;
        }

        /// <summary>
        /// Calculates the point on the curve at the given parameter.
        /// </summary>
        /// <param name="mu"></param>
        /// <returns></returns>
        public Vector3D CalcPoint(float mu)
        {
            // Standard cubic Bezier: (1-mu)^3·P0 + 3mu(1-mu)^2·P1 + 3mu^2(1-mu)·P2 + mu^3·P3. At
            // mu 0 it gives Start and at 1 it gives End; mu 0.5 weights them 1/8, 3/8, 3/8, 1/8.
            float mum1,mum13,mu3;
            Vector3D p = new Vector3D();

            mum1 = 1 - mu;
            mum13 = mum1 * mum1 * mum1;
            mu3 = mu * mu * mu;

            p.x = mum13*m_kStart.x + 3*mu*mum1*mum1*m_kStartControl.x + 3*mu*mu*mum1*m_kEndControl.x + mu3*m_kEnd.x;
            p.y = mum13*m_kStart.y + 3*mu*mum1*mum1*m_kStartControl.y + 3*mu*mu*mum1*m_kEndControl.y + mu3*m_kEnd.y;
            p.z = mum13*m_kStart.z + 3*mu*mum1*mum1*m_kStartControl.z + 3*mu*mu*mum1*m_kEndControl.z + mu3*m_kEnd.z;
            return p;
        }
    }
}
