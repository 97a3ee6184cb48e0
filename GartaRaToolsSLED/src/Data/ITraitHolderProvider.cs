using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Something that can hold trait holders, generally a trait holder group.
	/// </summary>
	public interface ITraitHolderProvider : IEnumerable
	{
		/// <summary>
		/// Raised around adding, removing and renaming contained trait holders so listeners can
		/// track the set.
		/// </summary>
		event TraitHolderEventHandler AddingTraitHolder;
		event TraitHolderEventHandler RemovingTraitHolder;
		event TraitHolderNameEventHandler TraitHolderNameChanged;

		/// <summary>
		/// Lookup by name; behavior on an unknown name is implementation-defined.
		/// </summary>
		ITraitHolder GetTraitHolderByName( string Name );
	}
}
