/*
 * Owns a set of GameLines keyed by integer ID and mirrors itself and them as remote objects in the
 * game client of its GameWorld. Lines are created through AddLine, pushed one at a time through
 * UpdateLine and removed through DeleteLine. Dispose deletes every remaining line remotely and
 * then the group itself. Rotation and Position edit the local transform, which reaches the client
 * only when Update is called.
 */
using System.Collections;

using GartaRa.Common;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

using Belief.Math3D;

namespace GartaRa.Tools.SLED.Data
{
    /// <summary>
    /// GameLines class, this holds a list of lines.
    /// </summary>
    public class GameLineGroup : SLEDPropertyHolder
    {
        /// <summary>
        /// Next line ID. It only grows, so IDs of deleted lines are not handed out again and the
        /// Hashtable.Add calls below do not meet an existing key.
        /// </summary>
        private int m_iCurrentIndex;
        private Transform m_Transform;
        private Hashtable m_kLines;
        private GameWorld m_kWorld;


        #region Properties.

        /// <summary>
        /// The rotation of the line group.
        /// </summary>
        [EditProperty(RemoteName = "Rotation")]
        public Matrix Rotation
        {
            get { return m_Transform.Rotation; }
            set { m_Transform.Rotation = value; }
        }

        /// <summary>
        /// The position of the line group.
        /// </summary>
        [EditProperty(RemoteName = "Position")]
        public Vector3D Position
        {
            get { return m_Transform.Position; }
            set { m_Transform.Position = value; }
        }

        public Transform Transform
        {
            get { return m_Transform; }
        }

        public GameWorld World
        {
            get { return m_kWorld; }
        }

        #endregion

        /// <summary>
        /// Our generic constructor.
        /// </summary>
        public GameLineGroup(GameWorld kWorld)
        {
            m_iCurrentIndex = 0;
            m_kWorld = kWorld;
            m_Transform = new Transform();
            m_kLines = new Hashtable();

            World.TheGameClient.CreateRemoteObject(this);
        }

        public void Dispose()
        {
            foreach (GameLine kLine in m_kLines.Values)
            {
                World.TheGameClient.DeleteRemoteObject(kLine);
            }
            m_kLines.Clear();

            World.TheGameClient.DeleteRemoteObject(this);
        }

        public GameLine AddLine(Vector3D start, Vector3D end, Color4 scolor, Color4 ecolor)
        {
            GameLine kNewLine = new GameLine(this);
            kNewLine.Start = start;
            kNewLine.End = end;
            kNewLine.StartColor = scolor;
            kNewLine.EndColor = ecolor;
            kNewLine.ID = m_iCurrentIndex;
            // This overload sends the line once its fields are set; the parameterless one leaves
            // that to the caller.
            kNewLine.Update();
            m_kLines.Add(m_iCurrentIndex, kNewLine);
            m_iCurrentIndex++;
            return kNewLine;
        }

        /// <summary>
        /// Returns a line with default fields that has been created remotely but not yet updated,
        /// so the caller sets Start, End and the colours and then calls the line's Update.
        /// </summary>
        public GameLine AddLine()
        {
            GameLine kNewLine = new GameLine(this);
            kNewLine.ID = m_iCurrentIndex;
            m_kLines.Add(m_iCurrentIndex, kNewLine);
            m_iCurrentIndex++;
            return kNewLine;
        }

        public void UpdateLine(GameLine kLine)
        {
            World.TheGameClient.UpdateRemoteObject(kLine);
        }

        public void DeleteLine(GameLine kLine)
        {
            m_kLines.Remove(kLine.ID);
            World.TheGameClient.DeleteRemoteObject(kLine);
        }

        public void Update()
        {
            World.TheGameClient.UpdateRemoteObject(this);
            
        }
    }
}
