/*
 * A plant node whose render type and component probability are edit properties tied to a remote
 * object, and each setter calls UpdateRemote after storing the value. The constructor names the
 * node from a static counter, sets defaults, creates the remote object and then queries it.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Common;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTSimpleNode : PLANTNode
	{
		/// <summary>
		/// Shared by all instances; the first node built is named "SimpleNode-0", the next
		/// "SimpleNode-1", and so on.
		/// </summary>
		static int ms_iClassCount = 0;

		public enum NodeType : int
		{
			SINGLE,
			RANDOM,
			ALL,
			LOD
		}

		private int		m_iNodeType;
		private float	m_fProbability;


		#region Constructors
		public PLANTSimpleNode()
		{
			this.Name = "SimpleNode-" + ms_iClassCount++;

			this.m_iNodeType = (int)NodeType.SINGLE;
			this.m_fProbability = 100; 

			// The remote object is created before the query that uses this node.
			CreateRemote();
			TeslaClient.Instance.QueryRemoteObject( this );

		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Enum view of RenderType; setting it goes through RenderType's setter, so the remote
		/// object is updated as well.
		/// </summary>
		[EditProperty( Editor = typeof( GartaRa.Common.TypeEditors.GenericEnumEditor ) )]
		public NodeType NodeTypeDisplay
		{
			get
			{
				return (NodeType)RenderType;
			}
			set
			{
				RenderType = (int)value;
			}
		}
		
		[EditProperty( RemoteName = "RenderType", Hidden = true )]
		public int RenderType
		{
			get
			{
				return this.m_iNodeType;
			}
			set
			{
				this.m_iNodeType = value;
				UpdateRemote();
			}
		}

		[EditProperty( RemoteName = "ComponentProbability" )]
		public float ComponentProbability
		{
			get
			{
				return this.m_fProbability;
			}
			set
			{
				this.m_fProbability = value;
				UpdateRemote();
			}
		}

		#endregion

	}
}
