/*
 * Holds the editable settings of one foliage component of a plant: texture, tint colors, size,
 * offset, billboard type, lighting and a texture rectangle. Most setters store the value and then
 * call UpdateRemote at once, so the remote copy follows each edit. The constructor names the
 * instance, creates its remote object and only then queries it. TextureName reduces a path to a
 * bare file name and raises TextureNameChanged. The billboard type is kept as an int for the
 * remote side and is shown to the editor through an enum view.
 */
using System;
using Belief;
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTFoliage : PLANTComponent
	{
		/// <summary>
		/// BillboardTypeRemote stores these numeric values, and BillboardTypeDisplay casts between
		/// the two. Renumbering or reordering members therefore changes which stored int a name
		/// stands for.
		/// </summary>
		public enum BillboardTypes
		{
			TYPE_LOCAL_UP_ROTATING_BILLBOARD = 0,
			TYPE_FACE_CAMERA_BILLBOARD       = 1,
			TYPE_WORLD_UP_ROTATING_BILLBOARD = 2,
			TYPE_HORIZONTAL_BILLBOARD        = 3,
			TYPE_CROSS_BILLBOARD             = 4,
			TYPE_VERTICAL_X_BILLBOARD        = 5,
			TYPE_VERTICAL_Z_BILLBOARD        = 6,
		}

		public PLANTFoliage()
		{
			// Same defaults as the leaf and branch: the whole texture, in white.
			m_fUW = 1f;
			m_fVH = 1f;
			m_kColor = System.Drawing.Color.White;
			m_kRandomColor = System.Drawing.Color.White;

			// Post-increment, so the first foliage is Foliage-0 and the next Foliage-1; the
			// counter is static and shared by every instance.
			Name = "Foliage-" + (ms_iClassCount++);
			// The remote object has to exist before QueryRemoteObject is asked about it.
			this.CreateRemote();
			GartaRa.Common.Controls.ViewPanel.TeslaClient.Instance.QueryRemoteObject(this);
		}

		//-----------------------------------------------
		public event EventHandler TextureNameChanged;

		[EditPropertyAttribute(RemoteName="TextureName", Editor=typeof(FileEditor))]
		public string TextureName
		{
			get
			{
				return m_sTextureName;
			}
			set
			{
				// The raw value is stored first, so a null or empty name is kept exactly as given.
				m_sTextureName = value;
				if (m_sTextureName != null && m_sTextureName.Length > 0)
				{
					// LastIndexOfAny returns -1 when there is no backslash or slash, so iIndex is 0 there and
					// the check below always passes.
					int iIndex = m_sTextureName.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
					if (iIndex > -1)
					{
						// Example: "C:\tex\leaf.dds" gives iIndex 7 and iExtensionIndex 11,
						// leaving "leaf". A dot inside a folder name with none in the file name
						// lies before iIndex, and the name is then kept as typed.
						int iExtensionIndex = m_sTextureName.LastIndexOf('.');
						if (iExtensionIndex >= iIndex)
						{
							m_sTextureName = m_sTextureName.Substring(iIndex, iExtensionIndex - iIndex);
							UpdateRemote();
						}
					}
				}

				// Raised after every assignment, whether or not the name was trimmed or even
				// changed.
				if (TextureNameChanged != null)
					TextureNameChanged(this, new EventArgs());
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

		[EditPropertyAttribute(RemoteName="Size")]
		public Vector2D Size
		{
			get
			{
				return m_kSize;
			}
			set
			{
				m_kSize = value;
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="Offset")]
		public Vector3D Offset
		{
			get
			{
				return m_kOffset;
			}
			set
			{
				m_kOffset = value;
				UpdateRemote();
			}
		}

		/// <summary>
		/// Raw int sent to the remote side; any int is accepted, including values outside
		/// BillboardTypes.
		/// </summary>
		[EditPropertyAttribute(RemoteName="BillboardType")]
		public int BillboardTypeRemote
		{
			get
			{
				return m_iBillboardTypeRemote;
			}
			set
			{
				m_iBillboardTypeRemote = value;
				UpdateRemote();
			}
		}

		/// <summary>
		/// Editor-facing view with no RemoteName. It reads and writes through BillboardTypeRemote,
		/// so a stored 4 shows as TYPE_CROSS_BILLBOARD and an unlisted int shows as a bare number.
		/// </summary>
		[EditPropertyAttribute(Editor=typeof(GenericEnumEditor))]
		public BillboardTypes BillboardTypeDisplay
		{
			get
			{
				return (BillboardTypes) BillboardTypeRemote;
			}
			set
			{
				BillboardTypeRemote = (int) value;
			}
		}

		[EditPropertyAttribute(RemoteName="UseLighting")]
		public bool UseLighting
		{
			get
			{
				return m_bUseLighting;
			}
			set
			{
				m_bUseLighting = value;
				UpdateRemote();
			}
		}

		/// <summary>
		/// U, V, UW and VH all clamp to the range [0, 1] before pushing the value to the remote
		/// side.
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
				// Example: 1.5 is stored as 1 and -0.2 as 0. NaN fails both comparisons and is
				// stored unchanged.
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

		//-----------------------------------------------
	    private static int ms_iClassCount = 0;

		/// <summary>
		/// Size, Offset and the lighting and random-color flags keep their type defaults until set;
		/// m_fU and m_fV start at 0.
		/// </summary>
		private string	m_sTextureName;
		private Color4	m_kColor;
		private bool	m_bUseRandomColor;
		private Color4	m_kRandomColor;
		private Vector2D m_kSize;
		private Vector3D m_kOffset;
		private int     m_iBillboardTypeRemote;
		private bool    m_bUseLighting;

		private float m_fU;
		private float m_fV;
		private float m_fUW;
		private float m_fVH;
	}
}
