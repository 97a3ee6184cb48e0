/*
 * One sample along a branch LOD, with a position, a radius and a root flag. It starts at the
 * origin with radius 0.25 and is not a root. Position and Radius push changes through
 * UpdateRemote. IsRootSample stays local, and the constructor calls CreateRemote without querying
 * the remote object.
 */
using Belief.Math3D;
using GartaRa.Common;
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTSamplePoint : GenericPropertyContained
	{
		#region Instance Members
		bool		m_bIsRootSample;
		Vector3D	m_kPosition;
		float		m_fRadius;
		#endregion
		#region Properties

		public bool IsRootSample
		{
			get
			{
				return m_bIsRootSample;
			}
			set
			{
				m_bIsRootSample = value;
			}
		}
		
		#endregion

		#region Creation
		public PLANTSamplePoint()
		{
			m_fRadius = 0.25f;
			m_kPosition = Vector3D.Zero;
			IsRootSample = false;
			CreateRemote();
		}
		#endregion
		#region Editable Properties
		[EditProperty( RemoteName = "Position" )]
		public Vector3D Position
		{
			get
			{
				return m_kPosition;
			}
			set
			{
				m_kPosition = value;
				UpdateRemote();
			}
		}

		[EditProperty( RemoteName = "Radius" )]
		public float Radius
		{
			get
			{
				return m_fRadius;
			}
			set
			{
				m_fRadius = value;
				UpdateRemote();
			}
		}
		#endregion
	}
}
