/*
 * Describes one branch component of a plant: a texture name, a U, V, UW, VH rectangle, a base
 * color, an optional random color and a container of level-of-detail entries. Each instance takes
 * a sequential default name, then calls CreateRemote and asks TeslaClient to query the new object.
 * Most setters push the new state with UpdateRemote. The constructor leaves LODS empty, so
 * CreateInitialData must be called separately to give a new branch one LOD holding one root sample
 * point.
 */
using System;
using System.Drawing;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.TypeEditors;
using GartaRa.Common.Controls.ViewPanel;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTBranch : PLANTComponent
	{
		/// <summary>
		/// Shared by all branches and never reset, so names run Branch-0, Branch-1 and onward for
		/// the life of the process.
		/// </summary>
		private static int ms_iClassCount = 0;
		#region Instance Fields		
		private string m_sTextureName;
		private float m_fU;
		private float m_fV;
		private float m_fUW;
		private float m_fVH;
		private Color4 m_kColor;
		private bool m_bUseRandomColor;
		private Color4 m_kRandomColor;
		private GenericPropertyContainer m_kLODContainer;
		#endregion
		#region Construction
		public PLANTBranch()
		{
			m_fU = 0;
			m_fV = 0;
			m_fUW = 1;
			m_fVH = 1;
			m_kColor = (Color4)System.Drawing.Color.White;
			m_bUseRandomColor = false;
			m_kRandomColor = (Color4)System.Drawing.Color.White;
			m_kLODContainer = new GenericPropertyContainer();

			// Post-increment: the first branch is named Branch-0 and the counter then holds 1.
			Name = "Branch-" + (ms_iClassCount++);

			m_kLODContainer = new GenericPropertyContainer();

			CreateRemote();

			TeslaClient.Instance.QueryRemoteObject( this );
		}
		#endregion
		#region Methods
		/// <summary>
		/// Builds the smallest usable structure: one LOD whose only sample is flagged as the root.
		/// The sample is added to the LOD after the LOD is already in LODS.
		/// </summary>
		public void CreateInitialData()
		{
			// Create a default LOD
			PLANTBranchLOD kLOD = new PLANTBranchLOD();
			AddLOD( kLOD );

			// Create a default sample
			PLANTSamplePoint kSample = new PLANTSamplePoint();
			kSample.IsRootSample = true;
			kLOD.AddSample( kSample  );
		}

		#endregion
		#region Properties
		#region Editable
		[ EditProperty( RemoteName = "TextureName", Editor=typeof(FileEditor)) ]
		public string TextureName
		{
			get
			{
				return m_sTextureName;
			}
			set
			{
				m_sTextureName = value;

				// A full path is cut down to the bare file name with no extension, e.g.
				// "C:\\tex\\bark.dds" becomes "bark". A file name with no dot is kept as typed and is
				// not sent to the remote.
				if( m_sTextureName != null && m_sTextureName.Length > 0 )
				{
					int startAt = m_sTextureName.LastIndexOfAny( new char[] { '\\', '/' } ) + 1;
					if( startAt > -1 )
					{
						int endAt = m_sTextureName.LastIndexOf( '.' );
						// This check also skips a dot inside a directory name. For example, in
						// "C:\a.b\bark" the dot lies before the last separator, so the full path
						// is kept.
						if( endAt >= startAt )
						{
							m_sTextureName = m_sTextureName.Substring( startAt, endAt - startAt);
							
							UpdateRemote();
						}
					}
				}
				
			}
		}
		[ EditProperty( RemoteName = "U" ) ]
		public float U
		{
			get
			{
				return m_fU;
			}
			set
			{
				// Clamps to 0..1, so 1.3 becomes 1 and -0.2 becomes 0. NaN fails both comparisons
				// and is stored as given. UpdateRemote runs even when the value is unchanged.
				m_fU = (value > 1.0f)?1.0f:(value < 0.0f)?0.0f:value;
				UpdateRemote();
			}
		}
		[ EditProperty( RemoteName = "V" ) ]
		public float V
		{
			get
			{
				return m_fV;
			}
			set
			{
				// Same 0..1 clamp as U.
				m_fV = (value > 1.0f)?1.0f:(value < 0.0f)?0.0f:value;
				UpdateRemote();
			}
		}
		[ EditProperty( RemoteName = "UW" ) ]
		public float UW
		{
			get
			{
				return m_fUW;
			}
			set
			{
				// Same 0..1 clamp as U.
				m_fUW = (value > 1.0f)?1.0f:(value < 0.0f)?0.0f:value;
				UpdateRemote();
			}
		}
		[ EditProperty( RemoteName = "VH" ) ]
		public float VH
		{
			get
			{
				return m_fVH;
			}
			set
			{
				// Same 0..1 clamp as U.
				m_fVH = (value > 1.0f)?1.0f:(value < 0.0f)?0.0f:value;
				UpdateRemote();
			}
		}

		[ EditProperty( RemoteName = "Color" ) ]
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

		[ EditProperty( RemoteName = "UseRandomColor" ) ]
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

		[ EditProperty( RemoteName = "RandomColor" )]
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
		/// Replacing the container stores it without calling UpdateRemote, unlike the scalar
		/// setters.
		/// </summary>
		[ EditProperty( RemoteName = "LODS", Hidden = true ) ]
		public GenericPropertyContainer LODS
		{
			get
			{
				return m_kLODContainer;
			}
			set
			{
				m_kLODContainer = value;
			}
		}
		#endregion

		#endregion

		#region LOD Container Management
		/// <summary>
		/// Both methods go through the LODS property, so they act on whatever container was last
		/// assigned there.
		/// </summary>
		public void AddLOD( PLANTBranchLOD kLOD )
		{
			LODS.Add( kLOD );
		}
		public void RemoveLOD( PLANTBranchLOD kLOD )
		{
			LODS.Remove( kLOD );
		}
		#endregion
	}
}
