/*
 * Upgrade bit flags, each a distinct power of two, so values combine with bitwise OR and are
 * tested with AND; NONE is zero.
 */
namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for UpgradeFlags.
	/// </summary>
	public enum UpgradeFlags
	{
		NONE							= 0x00000000,
		ARMOR_I_FLAG					= 0x00000001,
		ARMOR_II_FLAG					= 0x00000002,
		ARMOR_III_FLAG					= 0x00000004,
		ENGINE_I_FLAG					= 0x00000008,
		ENGINE_II_FLAG					= 0x00000010,
		ENGINE_III_FLAG					= 0x00000020,
		AIRFRAME_I_FLAG					= 0x00000040,
		AIRFRAME_II_FLAG				= 0x00000080,
		AIRFRAME_III_FLAG				= 0x00000100,
		DOUBLE_CAPACITY_GUN_MAGAZINE_FLAG=0x00000200,
		BOMB_RACK_FLAG					= 0x00000400,
		DOUBLE_CAPACITY_BOMB_RACK_FLAG	= 0x00000800,
		ROCKET_RACK_FLAG				= 0x00001000,
		DOUBLE_CAPACITY_ROCKET_RACK_FLAG= 0x00002000,
		CANNON_MAGAZINE_FLAG			= 0x00004000,
		DOUBLE_CAPACITY_CANNON_MAGAZINE_FLAG=0x00008000,

		/// <summary>
		/// Downgrade values start at bit 16, above every upgrade bit, so one int can carry both
		/// kinds.
		/// </summary>
		DOWNGRADE_I_FLAG				= 0x00010000,
		DOWNGRADE_II_FLAG				= 0x00020000,
		DOWNGRADE_III_FLAG				= 0x00040000
	};
}
