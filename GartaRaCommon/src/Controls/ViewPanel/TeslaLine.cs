/*
 * Holds one line segment's endpoints and endpoint colours as remotely named edit properties, owned
 * by a TeslaLineGroup. Construction registers it through the group's world client, and Update
 * sends the current values through the group.
 */
using Belief.Math3D;
using GartaRa.Common.Utils;
using GartaRa.Common.Controls;

namespace GartaRa.Common.Controls.ViewPanel
{
	public class TeslaLine : GenericPropertyHolder
	{
		int m_iID;
		private Vector3D m_Start;
		private Vector3D m_End;
		Color4 m_StartColor;
		Color4 m_EndColor;
		TeslaLineGroup m_kParent;

		/// <summary>
		/// The parent must be set before CreateRemoteObject, because the client reads Parent and
		/// Parent.World to write the creation info.
		/// </summary>
		public TeslaLine( TeslaLineGroup kParent )
		{
			m_kParent = kParent;
			this.Parent.World.theClient.CreateRemoteObject( this );
		}

		/// <summary>
		/// This is the key in the group's line table, assigned by AddLine. It is separate from the
		/// server ID the client maps.
		/// </summary>
		public int ID
		{
			set
			{
				m_iID = value;
			}
			get
			{
				return m_iID;
			}
		} 

		[EditProperty(RemoteName="Start")]
		public Vector3D Start
		{
			set
			{
				m_Start = value;
			}
			get
			{
				return m_Start;
			}
		}

		[EditProperty(RemoteName="End")]
		public Vector3D End
		{
			set
			{
				m_End = value;
			}
			get
			{
				return m_End;
			}
		}


		[EditProperty(RemoteName="StartColor")]
		public Color4 StartColor
		{
			set
			{
				m_StartColor = value;
			}
			get
			{
				return m_StartColor;
			}
		}

		[EditProperty(RemoteName="EndColor")]
		public Color4 EndColor
		{
			set
			{
				m_EndColor = value;
			}
			get
			{
				return m_EndColor;
			}
		}

		/// <summary>
		/// Reassigning Parent neither moves the line between group tables nor changes it on the
		/// server.
		/// </summary>
		public TeslaLineGroup Parent
		{
			set
			{
				m_kParent = value;
			}
			get
			{
				return m_kParent;
			}
		}

		public void Update()
		{
			this.Parent.UpdateLine( this );
		}
	}

}
