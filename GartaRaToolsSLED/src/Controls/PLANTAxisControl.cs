/*
 * Shows a three-axis widget on the selected plant node component and lets a pick ray choose one of
 * its axes. Create builds a line group with X, Y and Z lines that reach 10 units each way from the
 * centre, then calls Update. Update colours the lines (yellow for the chosen axis), then copies
 * the component's rotation, and its position unless PositionLock is set, onto the group.
 * SetSelectedRotationAxis tests the ray against the widget's planes and keeps the axis closest to
 * a hit, using DistanceToLine. SelectedComponent must be set before Create or Update runs, because
 * Update reads it.
 */
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Controls
{
    public class PLANTAxisControl
    {
        /// <summary>
        /// NONE means no axis is picked; SetSelectedRotationAxis starts from it and falls back to
        /// it when no hit is close enough.
        /// </summary>
        public enum Axis
        {
            NONE,
            X,
            Y,
            Z
        }

        GartaRa.Common.Controls.ViewPanel.TeslaLineGroup m_kLineGroup;
        GartaRa.Common.Controls.ViewPanel.TeslaLine XAxisLine;
        GartaRa.Common.Controls.ViewPanel.TeslaLine YAxisLine;
        GartaRa.Common.Controls.ViewPanel.TeslaLine ZAxisLine;
        /// <summary>
        /// Half-length of each axis line, set to 10 in Create; it also sets the pick tolerance (10%
        /// of it) in SetSelectedRotationAxis.
        /// </summary>
        float m_fGroupRadius;

        /// <summary>
        /// When true, Update leaves the widget where it is and only copies the component's
        /// rotation, so the widget no longer follows the component's position.
        /// </summary>
        public bool PositionLock
        {
            get
            {
                return m_bPositionLock;
            }
            set
            {
                m_bPositionLock = value;
            }
        }
        bool m_bPositionLock;

        /// <summary>
        /// Read straight from the line group, so it reflects the last Update, not the component's
        /// current value.
        /// </summary>
        public Belief.Math3D.Matrix Rotation
        {
            get
            {
                return m_kLineGroup.Rotation;
            }
        }

        public Belief.Math3D.Vector3D Position
        {
            get
            {
                return m_kLineGroup.Position;
            }
        }

        public GartaRa.Common.Controls.ViewPanel.TeslaWorld World
        {
            get
            {
                return m_kWorld;
            }
        }
        GartaRa.Common.Controls.ViewPanel.TeslaWorld m_kWorld;

        Axis m_SelectedAxis;

        public PLANTAxisControl(GartaRa.Common.Controls.ViewPanel.TeslaWorld kWorld)
        {
            m_kWorld = kWorld;
        }

        public Axis SelectedAxis
        {
            get
            {
                return m_SelectedAxis;
            }
        }

        /// <summary>
        /// Must run before Update, Delete or SetSelectedRotationAxis, which all use the line group
        /// and the three lines it creates here.
        /// </summary>
        public void Create()
        {
            m_kLineGroup = new GartaRa.Common.Controls.ViewPanel.TeslaLineGroup(World);
            float fRadius = m_fGroupRadius = 10;
            XAxisLine = m_kLineGroup.AddLine(new Vector3D(-fRadius, 0, 0), new Vector3D(fRadius, 0, 0),
                new GartaRa.Common.Utils.Color4(0, 0, 0), new GartaRa.Common.Utils.Color4(0, 0, 0));
            YAxisLine = m_kLineGroup.AddLine(new Vector3D(0, -fRadius, 0), new Vector3D(0, fRadius, 0),
                new GartaRa.Common.Utils.Color4(0, 255, 0), new GartaRa.Common.Utils.Color4(0, 255, 0));
            ZAxisLine = m_kLineGroup.AddLine(new Vector3D(0, 0, -fRadius), new Vector3D(0, 0, fRadius),
                new GartaRa.Common.Utils.Color4(0, 0, 255), new GartaRa.Common.Utils.Color4(0, 0, 255));
            // Update sets the real axis colours and pulls in the component's transform, so the
            // black colour given to the X line just above does not last.
            Update();
        }

        public void Delete()
        {
            m_kLineGroup.Dispose();
        }

        /// <summary>
        /// Resets all three lines to red, green and blue, then turns only the selected one yellow,
        /// so an earlier highlight never lingers. With NONE the switch matches no case and all
        /// lines keep their base colours.
        /// </summary>
        public void Update()
        {
            XAxisLine.StartColor = XAxisLine.EndColor =  new GartaRa.Common.Utils.Color4(255, 0, 0);
            YAxisLine.StartColor = YAxisLine.EndColor = new GartaRa.Common.Utils.Color4(0, 255, 0);
            ZAxisLine.StartColor = ZAxisLine.EndColor = new GartaRa.Common.Utils.Color4(0, 0, 255);
            switch (SelectedAxis)
            {
                case Axis.X:
                    XAxisLine.StartColor = XAxisLine.EndColor =  new GartaRa.Common.Utils.Color4(255, 255, 0);
                    break;
                case Axis.Y:
                    YAxisLine.StartColor = YAxisLine.EndColor = new GartaRa.Common.Utils.Color4(255, 255, 0);
                    break;
                case Axis.Z:
                    ZAxisLine.StartColor = ZAxisLine.EndColor = new GartaRa.Common.Utils.Color4(255, 255, 0);
                    break;
            }
            XAxisLine.Update();
            YAxisLine.Update();
            ZAxisLine.Update();
            if (!m_bPositionLock)
            {
                m_kLineGroup.Position = m_kSelectedComponent.Position;
            }
            // Rotation is copied even when PositionLock is on; only the position is held.
            m_kLineGroup.Rotation = m_kSelectedComponent.Rotation;
            m_kLineGroup.Update();
        }

        public GartaRa.Tools.SLED.Data.PLANTNodeComponent SelectedComponent
        {
            get
            {
                return m_kSelectedComponent;
            }
            set
            {
                m_kSelectedComponent = value;
            }
        }
        GartaRa.Tools.SLED.Data.PLANTNodeComponent m_kSelectedComponent;

        /// <summary>
        /// start and end are the ends of a pick ray in world space. Each axis line lies in the two
        /// planes whose normals are the other two axes; for example, X lies in the Y and Z planes.
        /// So each axis is tested against the ray's hits on those two planes, and the axis with the
        /// smallest distance wins.
        /// </summary>
        public void SetSelectedRotationAxis(Vector3D start, Vector3D end)
        {
            //Save off the current selected Axis
            Axis OldAxis = m_SelectedAxis;
            // Cleared first so that NONE is the result when no test passes below.
            m_SelectedAxis = Axis.NONE;

            //Get the planes for the rotation widget, they are solid planes bisecting the widget
            Vector3D XVect = Rotation.XVector;
            Plane XPlane = new Plane(XVect, Position);
            Vector3D YVect = Rotation.YVector;
            Plane YPlane = new Plane(YVect, Position);
            Vector3D ZVect = Rotation.ZVector;
            Plane ZPlane = new Plane(ZVect, Position);

            //See which planes intersect the image plane mouse click
            bool XIntersect = XPlane.IsIntersection(start, end);
            Vector3D XIntersection = Vector3D.Zero;
            if (XIntersect)
            {
                XIntersection = XPlane.GetIntersection(start, end);
            }

            bool YIntersect = YPlane.IsIntersection(start, end);
            Vector3D YIntersection = Vector3D.Zero;
            if (YIntersect)
            {
                YIntersection = YPlane.GetIntersection(start, end);
            }
            bool ZIntersect = ZPlane.IsIntersection(start, end);
            Vector3D ZIntersection = Vector3D.Zero;
            if (ZIntersect)
            {
                ZIntersection = ZPlane.GetIntersection(start, end);
            }
            // A very large start value, so the first valid distance always replaces it.
            float lowDistance = 1e+36f;

            Vector3D Orig = Position;
            Vector3D LineStart, LineEnd;
            {
                LineStart = Orig - (XVect * m_fGroupRadius);
                LineEnd = Orig + (XVect * m_fGroupRadius);
                //We intersect the ZPlane with X
                if (ZIntersect)
                {
                    float distance = DistanceToLine(LineStart, LineEnd, ZIntersection);
                    // A result of -1 means the hit lay outside the line's extent and is ignored.
                    // The test is strict, so on a tie the axis checked earlier (X, then Y, then Z)
                    // keeps the pick.
                    if (distance != -1 && distance < lowDistance)
                    {
                        m_SelectedAxis = Axis.X;
                        lowDistance = distance;
                    }
                }
                //We intersect the Yplane with X
                if (YIntersect)
                {
                    float distance = DistanceToLine(LineStart, LineEnd, YIntersection);
                    if (distance != -1 && distance < lowDistance)
                    {
                        m_SelectedAxis = Axis.X;
                        lowDistance = distance;
                    }
                }
            }
            {
                LineStart = Orig - (YVect * m_fGroupRadius);
                LineEnd = Orig + (YVect * m_fGroupRadius);
                //We intersect the ZPlane with Y
                if (ZIntersect)
                {
                    float distance = DistanceToLine(LineStart, LineEnd, ZIntersection);
                    if (distance != -1 && distance < lowDistance)
                    {
                        m_SelectedAxis = Axis.Y;
                        lowDistance = distance;
                    }
                }
                //We intersect the XPlane with Y
                if (XIntersect)
                {
                    float distance = DistanceToLine(LineStart, LineEnd, XIntersection);
                    if (distance != -1 && distance < lowDistance)
                    {
                        m_SelectedAxis = Axis.Y;
                        lowDistance = distance;
                    }
                }
            }
            {
                LineStart = Orig - (ZVect * m_fGroupRadius);
                LineEnd = Orig + (ZVect * m_fGroupRadius);
                //We intersect the YPlane with Z
                if (YIntersect)
                {
                    float distance = DistanceToLine(LineStart, LineEnd, YIntersection);
                    if (distance != -1 && distance < lowDistance)
                    {
                        m_SelectedAxis = Axis.Z;
                        lowDistance = distance;
                    }
                }
                //We intersect the XPlane with Z
                if (XIntersect)
                {
                    float distance = DistanceToLine(LineStart, LineEnd, XIntersection);
                    if (distance != -1 && distance < lowDistance)
                    {
                        m_SelectedAxis = Axis.Z;
                        lowDistance = distance;
                    }
                }
            }
            //Check and make sure that we picked it close enough to count it
            if (lowDistance > (m_fGroupRadius * 0.1f))
            {
                m_SelectedAxis = Axis.NONE;
            }
            //Check if this is a change
            if (OldAxis != SelectedAxis)
            {
                Update();
                World.RenderAllCameras();
            }
        }

        /// <summary>
        /// Returns the squared distance from point to the infinite line through start and end. It
        /// returns -1 unless the point lies strictly between the endpoints in at least one
        /// coordinate. Example: start (-10,0,0), end (10,0,0), point (3,4,0): x passes the box
        /// test, t = (13*20)/400 = 0.65, projection (3,0,0), result 16.
        /// </summary>
        private float DistanceToLine(Vector3D start, Vector3D end, Vector3D point)
        {
            //Check and make sure that the point is inside the correct bounding box
            if ((point.x > start.x && point.x < end.x) ||
                (point.x > end.x && point.x < start.x) ||
                (point.y > start.y && point.y < end.y) ||
                (point.y > end.y && point.y < start.y) ||
                (point.z > start.z && point.z < end.z) ||
                (point.z > end.z && point.z < start.z))
            {
                Vector3D ab = end - start;
                // t is the projection parameter along ab, where 0 is start and 1 is end; a
                // zero-length line would divide by zero here.
                float t =
                    ((point.x - start.x) * (end.x - start.x) +
                    (point.y - start.y) * (end.y - start.y) +
                    (point.z - start.z) * (end.z - start.z)) /
                    (ab.GetMagnitudeSquared());

                Vector3D projection = start + (ab * t);            

                ab = point - projection;
                return ab.GetMagnitudeSquared();          
            }
            return -1;
        }
    }
}
