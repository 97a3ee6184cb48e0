/*
 * One level of detail of a branch: an ordered container of sample points plus a render style and a
 * pixel size for switching. It creates and queries its remote object when built, and its scalar
 * setters call UpdateRemote. The render style is stored as an int under the remote name. The
 * editor sees it through the RenderStyles enum wrapper.
 */
using Belief.Math3D;
using GartaRa.Common;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.TypeEditors;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// A LOD is a container of points, which will in turn make 
	/// up a branch component of a plant.
	/// </summary>
	public class PLANTBranchLOD : GenericPropertyContained
	{
		GenericPropertyContainer	m_kSamples;
		int							m_iRenderStyle;
		float						m_fLODSwitchPixelSize;

		#region Construction
		public PLANTBranchLOD()
		{
			m_kSamples = new GenericPropertyContainer();

			CreateRemote();

			TeslaClient.Instance.QueryRemoteObject( this );
		}
		#endregion
		
		#region Properties
		[ EditProperty( RemoteName = "Samples", Hidden = true )]
		public GenericPropertyContainer Samples
		{
			get
			{
				return m_kSamples;
			}
			set
			{
				m_kSamples = value;
			}
		}
		/// <summary>
		/// Editor-facing view of RenderStyle. The cast maps 0..3 to the four enum members in
		/// declaration order, and setting goes through RenderStyle so the remote update still
		/// happens.
		/// </summary>
		[ EditProperty( DisplayName = "RenderStyle", Editor = typeof(GenericEnumEditor) ) ]
		public RenderStyles DisplayRenderStyle
		{
			get
			{
				return (RenderStyles)RenderStyle;
			}
			set
			{
				RenderStyle = (int)value;
			}
		}

		[ EditProperty( RemoteName = "RenderStyle", Hidden = true ) ]
		public int RenderStyle
		{
			get
			{
				return m_iRenderStyle;
			}
			set
			{
				m_iRenderStyle = value;
				UpdateRemote();
			}
		}
		
		[ EditProperty( RemoteName = "LODSwitchPixelSize" ) ]
		public float LODSwitchPixelSize
		{
			get
			{
				return m_fLODSwitchPixelSize;
			}
			set
			{
				m_fLODSwitchPixelSize = value;
				UpdateRemote();
			}
		}

		public float LastRadius
		{
			get
			{

				// Reads the last sample in insertion order and casts it to PLANTSamplePoint. With
				// no samples the index is -1, so AddSample must have run first.
				return ((PLANTSamplePoint)Samples.Children[Samples.Children.Count - 1]).Radius;					
			}
		}
		#endregion

		#region Methods
		public void AddSample( PLANTSamplePoint kPoint )
		{
			Samples.Add( kPoint );
		}

		public void RemoveSample ( PLANTSamplePoint kSample )
		{
			Samples.Remove( kSample );
		}
		#endregion

		#region Enumerations
		public enum RenderStyles
		{
			RENDER_STYLE_MAX_POLY,
			RENDER_STYLE_MED_POLY,
			RENDER_STYLE_LOW_POLY,
			RENDER_STYLE_LINE
		}
		#endregion
	}
}
