namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Asks for the name of a new habitat template. HabitatName stays null unless OK is pressed.
	/// </summary>
	public class HabitatNameDialog : NameDialog
	{
		public HabitatNameDialog()
			: base("New Habitat Template")
		{
		}

		public string HabitatName
		{
			get { return Value; }
		}
	}
}
