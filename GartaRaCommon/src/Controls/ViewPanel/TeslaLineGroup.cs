/*
 * Owns a set of TeslaLine objects keyed by a running local index and mirrors itself and them on
 * the server through the world's client. Position and Rotation read and write the shared
 * Transform. Changes reach the server only when Update or UpdateLine is called.
 */
using System.Collections;
using Belief.Math3D;
using GartaRa.Common.Utils;
using GartaRa.Common.Controls;

namespace GartaRa.Common.Controls.ViewPanel
{
	public class TeslaLineGroup : GenericPropertyHolder
	{
		/// <summary>
		/// This index only increases, so keys of deleted lines are never reused.
		/// </summary>
		int m_iCurrentIndex = 0;
		Transform m_Transform;
		Hashtable m_kLines;
		TeslaWorld m_kWorld;

		[EditProperty(RemoteName="Rotation")]
		public Matrix Rotation
		{
			get
			{
				return m_Transform.Rotation;
			}
			set
			{
				m_Transform.Rotation = value;
			}
		}

		[EditProperty(RemoteName="Position")]
		public Vector3D Position
		{
			get
			{
				return m_Transform.Position;
			}
			set
			{
				m_Transform.Position = value;
			}
		}

		public Transform Transform
		{
			get
			{
				return m_Transform;
			}
		}

		public TeslaWorld World
		{
			get
			{
				return m_kWorld;
			}
		}

		public TeslaLineGroup( TeslaWorld kWorld )
		{
			m_kWorld = kWorld;
			m_Transform = new Transform();
			m_kLines = new Hashtable();

			// Registration comes last, once the world is set, because the client writes the
			// world's ID as creation info.
			this.World.theClient.CreateRemoteObject( this );
		}

        /// <summary>
        /// Deletes every line on the server before the group itself, and clears the table so later
        /// calls see no lines.
        /// </summary>
        public void Dispose()
        {
            foreach ( object o in m_kLines.Values )
            {
                TeslaLine kLine = (TeslaLine)o;
                this.World.theClient.DeleteRemoteObject( kLine );
            }
            m_kLines.Clear();

            this.World.theClient.DeleteRemoteObject( this );
        }

		/// <summary>
		/// The line's constructor registers it on the server, and Update then sends these values at
		/// once. The parameterless overload skips that send, leaving the values to a later Update.
		/// </summary>
		public TeslaLine AddLine( Vector3D start, Vector3D end, Color4 scolor, Color4 ecolor )
		{
			TeslaLine kCreated = new TeslaLine( this );
			kCreated.Start = start;
			kCreated.End = end;
			kCreated.StartColor = scolor;
			kCreated.EndColor = ecolor;
			kCreated.ID = m_iCurrentIndex;
			kCreated.Update();

			m_kLines.Add( m_iCurrentIndex, kCreated );

			m_iCurrentIndex++;

			return kCreated;
		}

		public TeslaLine AddLine()
		{
			TeslaLine kCreated = new TeslaLine( this );
			kCreated.ID = m_iCurrentIndex;

			m_kLines.Add( m_iCurrentIndex, kCreated );

			m_iCurrentIndex++;

			return kCreated;
		}

		public void UpdateLine( TeslaLine kLine )
		{
			this.World.theClient.UpdateRemoteObject( kLine );
		}

		/// <summary>
		/// Removes the line by its local key, then deletes it on the server if it is registered.
		/// </summary>
		public void DeleteLine( TeslaLine kLine )
		{
			m_kLines.Remove( kLine.ID );
			this.World.theClient.DeleteRemoteObject( kLine );
		}

		public void Update()
		{
			this.World.theClient.UpdateRemoteObject( this );
		}
	}
}
