/*
 * Holds the settings of a terrain height brush and pushes them to the remote side through
 * UpdateRemote. Apply mode and detail level are stored as ints for the remote names, and each is
 * paired with a hidden-free enum property that the editor shows through GenericEnumEditor.
 */
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	public class TerrainHeightBrush : HabitatBrush
	{
		public enum ApplyModes
		{
			APPLY_MODE_RELATIVE	= 0,
			APPLY_MODE_ABSOLUTE	= 1,
			APPLY_MODE_LEVEL 	= 2,
			APPLY_MODE_SMOOTH	= 3
		}

		public enum DetailLevels
		{
			DETAIL_LEVEL_LOWEST 		= 0,
			DETAIL_LEVEL_LOW			= 1,
			DETAIL_LEVEL_MEDIUM			= 2,
			DETAIL_LEVEL_HIGH			= 3,
			DETAIL_LEVEL_HIGHEST		= 4
		}

		public TerrainHeightBrush()
		{
			// Defaults are a bias of 1, the highest detail level (4), the relative apply mode (0)
			// and a strength of 0.
			m_fBias = 1.0f;
			m_iDetailLevel = (int)DetailLevels.DETAIL_LEVEL_HIGHEST;
		}

		float m_fStrength;
		[EditPropertyAttribute(RemoteName="Strength")]
		public float Strength
		{
			get { return m_fStrength; }
			set { m_fStrength = value; UpdateRemote(); }
		}

		float m_fBias;
		[EditPropertyAttribute(RemoteName="Bias")]
		public float Bias
		{
			get { return m_fBias; }
			set { m_fBias = value; UpdateRemote(); }
		}

		int m_iDetailLevel;
		[EditPropertyAttribute(RemoteName="DetailLevel", Hidden=true)]
		public int DetailLevel
		{
			get { return m_iDetailLevel; }
			set { m_iDetailLevel = value; UpdateRemote(); }
		}

		/// <summary>
		/// Reads and writes go through the int DetailLevel property, so setting this also calls
		/// UpdateRemote. An int outside 0..4 casts to an unnamed enum value.
		/// </summary>
		[EditPropertyAttribute(DisplayName="Detail Level", Editor=typeof(GartaRa.Common.TypeEditors.GenericEnumEditor))]
		public DetailLevels DetailLevelEdit
		{
			get { return (DetailLevels)DetailLevel; }
			set { DetailLevel = (int)value; }
		}

		int m_iApplyMode;
		[EditPropertyAttribute(RemoteName="ApplyMode", Hidden=true)]
		public int ApplyMode
		{
			get { return m_iApplyMode; }
			set { m_iApplyMode = value; UpdateRemote(); }
		}

		[EditPropertyAttribute(DisplayName="Apply Mode", Editor=typeof(GartaRa.Common.TypeEditors.GenericEnumEditor))]
		public ApplyModes ApplyModeEdit
		{
			get { return (ApplyModes)ApplyMode; }
			set { ApplyMode = (int)value; }
		}
	}
}
