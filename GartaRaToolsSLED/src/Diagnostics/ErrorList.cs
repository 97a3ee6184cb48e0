using System.Collections;
using System.Text;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Diagnostics
{
	/// <summary>
	/// Errors gathered while loading or saving, reported to the user in one message box.
	/// </summary>
	public class ErrorList : CollectionBase
	{
		public int Add( Error error )
		{
			return List.Add( error );
		}

		public void ShowLoadingReport()
		{
			ShowReport( "Problems found while loading:" );
		}

		public void ShowSavingReport()
		{
			ShowReport( "The mission was not saved. Please fix these problems first:" );
		}

		/// <summary>
		/// Lists every entry, one a line, below the heading; an empty list shows nothing.
		/// </summary>
		private void ShowReport( string heading )
		{
			if( Count == 0 )
			{
				return;
			}

			StringBuilder text = new StringBuilder( heading );
			text.Append( "\n" );
			foreach( Error error in List )
			{
				text.Append( "\n" ).Append( error.ToString() );
			}
			MessageBox.Show( text.ToString(), "SLED", MessageBoxButtons.OK, MessageBoxIcon.Warning );
		}
	}
}
