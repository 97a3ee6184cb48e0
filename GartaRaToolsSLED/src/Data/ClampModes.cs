namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for ClampModes.
	/// </summary>
	public enum ClampModes
	{
		/// <summary>
		/// Numbering starts at 1, so zero is not a defined mode.
		/// </summary>
		WRAP = 1,
		MIRROR = 2,
		CLAMP = 3,
		BORDER = 4,
		CLAMP_X_Y = 5
	}
}
