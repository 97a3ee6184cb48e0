/*
 * One level of detail of a leaf: a container of PLANTLeafSamplePoint objects, a render style and
 * the pixel size at which the level switches. The render style is stored as an int for the remote
 * side and shown to the editor through the RenderStyles enum. The constructor creates the samples
 * container before it creates and queries the remote object.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTLeafLOD : GenericPropertyContained
	{
		public enum RenderStyles
		{
			RENDER_STYLE_POLY		= 0,
			RENDER_STYLE_LINE		= 1,
		};

		GenericPropertyContainer	m_kSamples;
		int							m_iRenderStyle;
		float						m_fLODSwitchPixelSize;

		public PLANTLeafLOD()
		{
			m_kSamples = new GenericPropertyContainer();
			
			this.CreateRemote();
			TeslaClient.Instance.QueryRemoteObject(this);
		}

		[EditPropertyAttribute(RemoteName="LeafSamples", Hidden=true)]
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
		/// Casts in both directions through RenderStyle, so the editor's choice reaches the remote
		/// through that setter's UpdateRemote. A stored int other than 0 or 1 appears as an unnamed
		/// enum value.
		/// </summary>
		[EditPropertyAttribute(DisplayName="RenderStyle", Editor=typeof(GenericEnumEditor))]
		public RenderStyles DisplayRenderStyle
		{
			get
			{
				return (RenderStyles) RenderStyle;
			}
			set
			{
				RenderStyle = (int) value;
			}
		}

		[EditPropertyAttribute(RemoteName="RenderStyle", Hidden=true)]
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

		[EditPropertyAttribute(RemoteName="LODSwitchPixelSize")]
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

		/// <summary>
		/// Samples change in the container only, and no UpdateRemote follows.
		/// </summary>
		public void AddSample(PLANTLeafSamplePoint kPoint)
		{
			Samples.Add(kPoint);
		}

		public void RemoveSample(PLANTLeafSamplePoint kSample)
		{
			Samples.Remove(kSample);
		}		
	}
}
