using System;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// The value of a game specific parameter: saved with the mission and copied when the
	/// parameter is cloned.
	/// </summary>
	public interface IGameSpecificParamData : ISLEDSerializable, ICloneable
	{
	}
}
