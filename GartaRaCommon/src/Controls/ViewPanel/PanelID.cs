namespace GartaRa.Common.Controls.ViewPanel
{
	/// <summary>
	/// PanelID : the four panels of a four-way view, numbered left to right, top to bottom
	/// </summary>
	public enum PanelID : int
	{
		TOP_LEFT     = 0,
		TOP_RIGHT    = 1,
		BOTTOM_LEFT  = 2,
		BOTTOM_RIGHT = 3
	}

} // namespace GartaRa.Common.Controls.ViewPanel
