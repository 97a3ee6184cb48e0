using System.Windows.Forms;

namespace GartaRa.Common
{
	/// <summary>
	/// A simple interface with useful features
	/// </summary>
	public interface INameable
	{
		/// <summary>
		/// All nameable objects are expected to have a string for a name :)
		/// </summary>
		string Name
		{
			// Read-only here; implementers are expected to raise NameChanged when the value
			// changes.
			get;
		}

		/// <summary>
		/// Fired when the name changes
		/// </summary>
		event NameChangeEventHandler NameChanged;
	}
}
