using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// A component is the base of anything that describes the visual
	/// aspect of a plant.
	/// 
	/// A LOD or a leaf group would be examples of a PLANTComponent
	/// </summary>
	public class PLANTComponent : PLANTGraphObject
	{
		int m_iWrapCounter = 0;

		public PLANTComponent()
		{
		}
		public string GenerateWrapperName()
		{
			// Each call gives a new name, e.g. for a component named "Bark": "(Bark)-0", then
			// "(Bark)-1".
			return "(" + Name + ")-" + m_iWrapCounter++;
		}

		public override string ToString()
		{
			return Name;

		}
	}
}
