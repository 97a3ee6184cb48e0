namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Summary description for BlendModes.
	/// </summary>
	public enum BlendModes
	{
		/// <summary>
		/// Explicit values; keep them stable if stored numerically.
		/// </summary>
		NORMAL = 0,
		MULTIPLY = 1,
		ADDITIVE = 2,
		SUBSTRACTIVE = 3,
		SCREEN = 4,
		LIGHTEN = 5,
		DARKEN = 6,
		DETAIL = 7
	}
}
