/*
 * Adds no members of its own; it is a plain HabitatObject subtype.
 */
using GartaRa.Common.Controls;

using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{	
	public class HabitatMask : HabitatObject
	{
		public HabitatMask() : base() 
		{
		}
	}
}
