/*
 * A single coloured line segment that exists both here and as a remote object in the game client,
 * owned by a GameLineGroup. Its constructor registers it remotely through the parent's world. The
 * property setters only change local fields, and Update sends the current state through the
 * parent.
 */
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// GameLine class
    /// </summary>
    public class GameLine : SLEDPropertyHolder
    {
        /// <summary>
        /// Key under which the owning group stores this line. The group assigns it, and changing it
        /// afterwards stops the group's DeleteLine from removing the right table entry.
        /// </summary>
        private int m_iID;
        private Belief.Math3D.Vector3D m_Start;
        private Belief.Math3D.Vector3D m_End;
        private Color4 m_StartColor;
        private Color4 m_EndColor;
        private GameLineGroup m_kParent;

        #region Properties.

        public int ID
        {
            get { return m_iID; }
            set { m_iID = value; }
        }

        [EditProperty(RemoteName = "Start")]
        public Belief.Math3D.Vector3D Start
        {
            get { return m_Start; }
            set { m_Start = value; }
        }

        [EditProperty(RemoteName = "End")]
        public Belief.Math3D.Vector3D End
        {
            get { return m_End; }
            set { m_End = value; }
        }

        [EditProperty(RemoteName = "StartColor")]
        public Color4 StartColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        [EditProperty(RemoteName = "EndColor")]
        public Color4 EndColor
        {
            get { return m_EndColor; }
            set { m_EndColor = value; }
        }

        public GameLineGroup Parent
        {
            get { return m_kParent; }
            set { m_kParent = value; }
        }

        #endregion

        /// <summary>
        /// Creates the line remotely inside the given group.
        /// </summary>
        public GameLine(GameLineGroup kParent)
        {
            // The parent must be set, and not null, before the next call, because that call
            // reaches the game client through Parent.
            m_kParent = kParent;
            Parent.World.TheGameClient.CreateRemoteObject(this);
        }

        public void Update()
        {
            Parent.UpdateLine(this);
        }
    }
}
