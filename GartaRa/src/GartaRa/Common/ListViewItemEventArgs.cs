using System.Windows.Forms;

namespace GartaRa.Common
{
	/// <summary>
	/// Summary description for ListViewItemEventArgs.
	/// </summary>
	public class ListViewItemEventArgs
	{
		/// <summary>
		/// This stays null when the parameterless constructor is used.
		/// </summary>
		public ListViewItem	lvi;
		
		public ListViewItemEventArgs()
		{

		}

		public ListViewItemEventArgs(ListViewItem item)
		{
			lvi = item;
		}

	}
}
