/*
 * A binary habitat mask that claims one of 15 layer slots in a static table shared by every
 * instance, and that records a transition bank name. Assigning MaskID releases the old slot and
 * claims the new one. NextFreeMaskID returns the lowest unclaimed ID. The bank name can also be
 * taken from a file path that contains a textures folder.
 */
using System;
using GartaRa.Common.Controls;

using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class HabitatBinaryMask : HabitatMask
	{
		private const int MAX_LAYER = 15;

		private static bool[] m_kLayerTaken;

		static HabitatBinaryMask()
		{
			m_kLayerTaken = new bool[MAX_LAYER];

			for( int i = 0; i < MAX_LAYER; i++ )
			{
				m_kLayerTaken[i] = false;
			}
		}

		private string m_sTransitionBankName = String.Empty;
		[EditProperty(RemoteName="TransitionBankName" )]
		public string TransitionBankName
		{
			get { return m_sTransitionBankName; }
			set
			{
				m_sTransitionBankName = value;
				UpdateRemote();
			}
		}

		public string TransitionBankFilename
		{
			set
			{
				string sFilename = value;
		
				if( sFilename != null ) 
				{
					// strip the texture name out from the supplied filename
					sFilename = sFilename.ToLower();
					// Given c:\data\textures\grass\edge.png, start lands on the backslash after
					// "textures", and the substring up to the last '.' gives grass\edge. The '/'
					// replacement keeps the string length, so indexes from both strings line up.
					int iTextureStart = sFilename.Replace( '/', '\\' ).LastIndexOf( "textures\\" ) + "textures\\".Length - 1;
					if( iTextureStart > -1 )
					{
						int iTextureEnd = sFilename.LastIndexOf( '.' );
						if( iTextureEnd > -1 )
						{
							TransitionBankName = sFilename.Substring( iTextureStart + 1, iTextureEnd - iTextureStart - 1 );
						}
					}
				}
			}
		}

		private int m_iMaskID = -1;
		[EditProperty(RemoteName="MaskID", Hidden=true)]
		public int MaskID
		{
			get { return m_iMaskID; }
			set 
			{ 
				if( value != m_iMaskID )
				{
					// IDs 1 to 15 map to slots 0 to 14. Any other value, including the default -1
					// and 0, neither frees nor claims a slot.
					if( ( m_iMaskID > 0 ) && ( m_iMaskID <= MAX_LAYER ) )
					{
                        m_kLayerTaken[m_iMaskID - 1] = false;
					}

					m_iMaskID = value;

					if( ( m_iMaskID > 0 ) && ( m_iMaskID <= MAX_LAYER ) )
					{
						m_kLayerTaken[m_iMaskID - 1] = true;
					}
					UpdateRemote();
				}
			}
		}

		public static int NextFreeMaskID
		{
			get
			{
				for( int i = 1; i <= MAX_LAYER; i++ )
				{
					if( !m_kLayerTaken[i-1] )
					{
						return i;
					}
				}
				// 0 means all 15 slots are claimed.
				return 0;
			}
		}

		public HabitatBinaryMask() : base() 
		{
		}
	}
}
