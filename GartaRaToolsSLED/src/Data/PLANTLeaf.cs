/*
 * Describes a leaf component: texture, width, dip, tint colors, a texture rectangle and a
 * container of PLANTLeafLOD levels, each of which holds sample points. The constructor sets white
 * colors and a full-texture rectangle, names the leaf, creates the remote object and queries it.
 * CreateInitialData then seeds one LOD with a root sample. Scalar and color setters push each
 * change through UpdateRemote. LODS is edited through AddLOD and RemoveLOD, which touch only the
 * container.
 */
using System;
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTLeaf : PLANTComponent
	{
		private static int ms_iClassCount = 0;

		public PLANTLeaf()
		{			
			m_fU = 0f;
			m_fV = 0f;
			m_fUW = 1f;
			m_fVH = 1f;

			m_kLODContainer = new GenericPropertyContainer();
			m_kColor = System.Drawing.Color.White;
			m_bUseRandomColor = false;
			m_kRandomColor = System.Drawing.Color.White;

			// Post-increment gives Leaf-0 for the first leaf; the counter is static and shared.
			Name = string.Concat("Leaf-", ms_iClassCount++);
			m_kLODContainer = new GenericPropertyContainer();
			m_fDip = 0.1f;
			m_fWidth = 0.5f;
			this.CreateRemote();
			TeslaClient.Instance.QueryRemoteObject(this);
		}

		string	m_sTextureName;
		float	m_fWidth;
		float   m_fDip;

		float m_fU;
		float m_fV;
		float m_fUW;
		float m_fVH;

		GenericPropertyContainer	m_kLODContainer;

		private Color4	m_kColor;
		private bool	m_bUseRandomColor;
		private Color4	m_kRandomColor;

		/// <summary>
		/// Call after construction to get a usable leaf: it adds one LOD whose single sample is
		/// flagged as the root. Calling it again adds a second LOD with its own root sample.
		/// </summary>
		public void CreateInitialData()
		{
			PLANTLeafLOD kLOD = new PLANTLeafLOD();
			AddLOD(kLOD);
			PLANTLeafSamplePoint kPoint = new PLANTLeafSamplePoint();
			kPoint.IsRootSample = true;			
			kLOD.AddSample(kPoint);
		}

		[EditPropertyAttribute(RemoteName="TextureName", Editor=typeof(FileEditor))]
		public string TextureName
		{
			get
			{
				return m_sTextureName;
			}
			set
			{
				m_sTextureName = value;
				// Otherwise "textures/oak.tga" becomes "oak". A name with no dot after its last
				// separator, such as "dir.v2/oak", is left whole.
				if (m_sTextureName != null && m_sTextureName.Length > 0)
				{
					// With no backslash or slash iIndex is 0, so the whole name up to the last dot is kept.
					int iIndex = m_sTextureName.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
					if (iIndex > -1)
					{
						int iExtensionIndex = m_sTextureName.LastIndexOf('.');
						if (iExtensionIndex >= iIndex)
						{
							m_sTextureName = m_sTextureName.Substring(iIndex, iExtensionIndex - iIndex);
							UpdateRemote();
						}
					}
				}
			}
		}

		/// <summary>
		/// U, V, UW and VH clamp to [0, 1]: 2 is stored as 1 and -1 as 0, while NaN passes through
		/// because both comparisons fail.
		/// </summary>
		[EditPropertyAttribute(RemoteName="U")]
		public float U
		{
			get
			{
				return m_fU;
			}
			set
			{
				m_fU = value > 1f ? 1f : (value < 0f ? 0f : value);
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="V")]
		public float V
		{
			get
			{
				return m_fV;
			}
			set
			{
				m_fV = value > 1f ? 1f : (value < 0f ? 0f : value);
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="UW")]
		public float UW
		{
			get
			{
				return m_fUW;
			}
			set
			{
				m_fUW = value > 1f ? 1f : (value < 0f ? 0f : value);
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="VH")]
		public float VH
		{
			get
			{
				return m_fVH;
			}
			set
			{
				m_fVH = value > 1f ? 1f : (value < 0f ? 0f : value);
				UpdateRemote();
			}
		}
		
		[EditPropertyAttribute(RemoteName="LODS", Hidden=true)]
		public GenericPropertyContainer LODS
		{
			get
			{
				return m_kLODContainer;
			}
			// Swaps the whole container without calling UpdateRemote.
			set
			{
				m_kLODContainer = value;
			}
		}

		[EditPropertyAttribute(RemoteName="Width")]
		public float Width
		{
			get
			{
				return m_fWidth;
			}
			set
			{
				m_fWidth = value;
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="Dip")]
		public float Dip
		{
			get
			{
				return m_fDip;
			}
			set
			{
				m_fDip = value;
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="Color")]
		public Color4 Color
		{
			get
			{
				return m_kColor;
			}
			set
			{
				m_kColor = value;
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="UseRandomColor")]
		public bool UseRandomColor
		{
			get
			{
				return m_bUseRandomColor;
			}
			set
			{
				m_bUseRandomColor = value;
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="RandomColor")]
		public Color4 RandomColor
		{
			get
			{
				return m_kRandomColor;
			}
			set
			{
				m_kRandomColor = value;
				UpdateRemote();
			}
		}

		/// <summary>
		/// AddLOD and RemoveLOD edit LODS directly; neither one calls UpdateRemote.
		/// </summary>
		public void AddLOD(PLANTLeafLOD kLOD)
		{
			LODS.Add(kLOD);
		}

		public void RemoveLOD(PLANTLeafLOD kLOD)
		{
			LODS.Remove(kLOD);
		}
	}
}
