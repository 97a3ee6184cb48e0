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
		YZ   = 3,

		/// <summary>
		/// Other names in use for the same four views: the free view, looking down Z (front),
		/// looking down Y (top) and looking down X (side, labelled "Right").
		/// </summary>
		Free        = FREE,
		NORMAL      = FREE,
		PERSPECTIVE = FREE,
		Perspective = FREE,
		FRONT       = XY,
		Front       = XY,
		TOP         = XZ,
		Top         = XZ,
		TopDown     = XZ,
		SIDE        = YZ,
		Side        = YZ,
		RIGHT       = YZ,
		Right       = YZ
	}

} // namespace GartaRa.Common.Controls.ViewPanel
