/*
 * Stores a brush's image path and its size along the world X and Z axes as editable properties.
 * Each one carries an EditProperty remote name, and the path starts null and both sizes zero until
 * they are set.
 */
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class HabitatBrush : SLEDPropertyHolder
	{
		/// <summary>
		/// Every setter pushes its new value straight to the live preview.
		/// </summary>
		private string m_sImagePath = null;
		[EditProperty(RemoteName="ImagePath")]
		public string ImagePath
		{
			get { return m_sImagePath; }
			set 
			{
				// Any value, null included, is stored without checks before the update call.
				m_sImagePath = value;
				UpdateRemote();
			}
		}

		private float m_fWorldSizeX = 0;
		[EditProperty(RemoteName="WorldSizeX")]
		public float WorldSizeX
		{
			get { return m_fWorldSizeX; }
			set
			{
				m_fWorldSizeX = value;
				UpdateRemote();
			}
		}

		private float m_fWorldSizeZ = 0;
		[EditProperty(RemoteName="WorldSizeZ")]
		public float WorldSizeZ
		{
			get { return m_fWorldSizeZ; }
			set 
			{
				m_fWorldSizeZ = value;
				UpdateRemote();
			}
		}

		public HabitatBrush() : base() 
		{
		}
	}
}
