// Stands in for the Crownwood "Magic" docking library (Crownwood.Magic.Common), which no registry
// serves. Written from SLED's callers: only the members they use.

namespace Crownwood.Magic.Common
{
	/// <summary>
	/// Look of the docking windows; the stand-in draws every style alike.
	/// </summary>
	public enum VisualStyle
	{
		IDE,
	}
}
