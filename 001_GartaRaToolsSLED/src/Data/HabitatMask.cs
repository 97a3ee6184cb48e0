using GartaRa.Common.Controls;

using GartaRa.Common.Utils;
using GartaRa.Common.RMI;

namespace GartaRa.Tools.SLED.Data
{	
	public class HabitatMask : HabitatObject
	{
		public HabitatMask() : base() 
		{
		}
	}
}
