namespace GartaRa.Common.Controls.ViewPanel
{
	/// <summary>
	/// ViewType : FREE, XY, XZ, YZ
	/// </summary>
	public enum ViewType : int
	{
		/// <summary>
		/// FREE is the only value that is not an axis-aligned plane; the other three each name the
		/// two axes shown.
		/// </summary>
		FREE = 0,
		XY   = 1,
		XZ   = 2,
		YZ   = 3
	}

} // namespace GartaRa.Common.Controls.ViewPanel
