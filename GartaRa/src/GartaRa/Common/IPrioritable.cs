using System.Windows.Forms;

namespace GartaRa.Common
{
	/// <summary>
	/// A simple interface for prioritization
	/// </summary>
	public interface IPrioritable
	{
		/// <summary>
		/// A readable int that wll be used for prioritization!
		/// </summary>
		int Priority
		{
			// Only a getter is defined, so callers can read a priority but not set it.
			get;
		}

	}
}
