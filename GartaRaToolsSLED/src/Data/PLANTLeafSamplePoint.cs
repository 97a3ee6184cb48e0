/*
 * A single leaf sample position, flagged as the root sample or not. The constructor zeroes the
 * position and creates the remote object without querying it. Only Position has a RemoteName and
 * pushes its changes; IsRootSample is a plain local flag.
 */
using Belief.Math3D;
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTLeafSamplePoint : GenericPropertyContained
	{
		private bool	m_bIsRootSample;
		private Vector3D m_kPosition;
		
		public bool IsRootSample
		{
			get { return m_bIsRootSample; }
			set
			{ 
				m_bIsRootSample = value;
			}
		}


		public PLANTLeafSamplePoint()
		{
			m_kPosition = Vector3D.Zero;
			IsRootSample = false;
			this.CreateRemote();
		}

		[EditPropertyAttribute(RemoteName="Position")]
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
	}
}
