using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Widgets
{
	/// <summary>
	/// Helpers for trait holders dragged between palettes.
	/// </summary>
	public class TraitHolderUtils
	{
		/// <summary>
		/// The trait holder that the drag carries (the Mission Objects list drags the holder
		/// itself), or null if it carries none.
		/// </summary>
		public static ITraitHolder ExtractTraitHolderFromDragEvent(DragEventArgs e)
		{
			foreach (string format in e.Data.GetFormats())
			{
				ITraitHolder th = e.Data.GetData(format) as ITraitHolder;
				if (th != null)
				{
					return th;
				}
			}
			return null;
		}
	}
}
