namespace GartaRa.Tests
{
	/// <summary>
	/// Runs every suite: exits 0 when all pass, 1 otherwise.
	/// </summary>
	public class Program
	{
		static int Main()
		{
			// Like SLED, the tests find their data by walking up from the current folder.
			System.IO.Directory.SetCurrentDirectory(System.AppDomain.CurrentDomain.BaseDirectory);
			// The tests that run before App.Init read the shipped data in SLED's home folder.
			GartaRa.Tools.SLED.App.TeslaDir = System.AppDomain.CurrentDomain.BaseDirectory;
			// The editor's documents need its main window, made and loaded as MainForm.Main does.
			GartaRa.Tools.SLED.App.Init();
			// The suites save and load bare .mix files, which only advanced mode writes.
			GartaRa.Tools.SLED.Settings.AdvancedMode = true;
			GartaRa.Tools.SLED.MainForm.theForm = new GartaRa.Tools.SLED.MainForm();
			GartaRa.Tools.SLED.MainForm.theForm.Show();
			// Saving counts the object pools of the open document, so one is opened as File > New does.
			GartaRa.Tools.SLED.Test.TestHelpers.ClickMenu(GartaRa.Tools.SLED.MainForm.theForm, "menuFileNew");
			return NUnit.TextUI.TestRunner.Run(typeof(GartaRa.Tests.AllTests)) == 0 ? 0 : 1;
		}
	}
}
