namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Summary description for Settings.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Grid spacing used by the editor, shared by all instances.
		/// </summary>
		public static int GridSize = 20;
		public static bool AdvancedMode = true;
		public static bool OpenFromTemplate = false;

		public Settings()
		{
		}
	}
}
