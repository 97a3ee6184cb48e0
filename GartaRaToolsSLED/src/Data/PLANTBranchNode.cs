/*
 * A plant node that refers to a branch component and holds ranges for the angle, position and
 * count of its children, plus a scale switch and factor. Construction sets the scale factor to 1
 * and ApplyScale to true, assigns a sequential name, then creates and queries the remote object.
 * Fixup matches the referenced branch with the one the owning plant holds under the same name.
 */
using System.ComponentModel;
using Belief.Math3D;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTBranchNode : PLANTNode
	{
		static int ms_iClassCount = 0;

		private PLANTBranch			m_kParentComponent;
		FloatRange					m_kChildAngle;
		FloatRange					m_kChildPosition;
		IntRange					m_kChildCount;
		bool						m_bApplyScale;
		float						m_fScaleFactor;
		
		public PLANTBranchNode() : base()
		{
			m_fScaleFactor = 1.0f;

			Name = "BranchNode-" + (ms_iClassCount++);
			ApplyScale = true;

			CreateRemote();
			TeslaClient.Instance.QueryRemoteObject( this );
		}

		#region Editable Properties
		[EditProperty( RemoteName="ParentComponent", RemoteNull=true )]
		public PLANTBranch ParentComponent
		{
			get
			{
				return m_kParentComponent;
			}
			set
			{
				m_kParentComponent = value;
				UpdateRemote();
			}
		}
		/// <summary>
		/// This setter and the ChildPosition and ChildCount setters store their value without
		/// calling UpdateRemote.
		/// </summary>
		[EditProperty( RemoteName = "ChildAngle" )]
		public FloatRange ChildAngle
		{
			get
			{
				return m_kChildAngle;
			}
			set
			{
				m_kChildAngle = value;
			}
		}
		[EditProperty( RemoteName = "ChildPosition" )]
		public FloatRange ChildPosition
		{
			get
			{
				return m_kChildPosition;
			}
			set
			{
				m_kChildPosition = value;
			}
		}
		[EditProperty( RemoteName = "ChildCount" )]
		public IntRange ChildCount
		{
			get
			{
				return m_kChildCount;
			}
			set
			{
				m_kChildCount = value;
			}
		}
		[EditProperty( DisplayName="Apply Scale", RemoteName = "ApplyScale" )]
		public bool ApplyScale
		{
			get
			{
				return m_bApplyScale;
			}
			set
			{
				m_bApplyScale = value;
				UpdateRemote();
			}
		}
		[EditProperty( RemoteName = "ScaleFactor" )]
		public float ScaleFactor
		{
			get
			{
				return m_fScaleFactor;
			}
			set
			{
				m_fScaleFactor = value;
				UpdateRemote();
			}
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Runs after base.Fixup, so Owner has already been copied from Parent when one is set. If
		/// the plant holds a different branch with this name, the local branch's remote object is
		/// destroyed and the node switches to the plant's instance. If the plant has none, this
		/// branch is added to it. Either way, the resulting branch is then fixed up.
		/// </summary>
		public override void Fixup()
		{

			base.Fixup();
			if( ParentComponent != null)
			{
				PLANTBranch bc = (PLANTBranch)Owner.GetComponent( ParentComponent.Name );
				if( bc != null && bc !=  ParentComponent )
				{
					ParentComponent.DestroyRemote();
					ParentComponent = bc;

				}
				else
				if( bc == null )
				{
					Owner.AddComponent( ParentComponent );
				}

				ParentComponent.Fixup();
			}
		
		}
		#endregion
	}
}
