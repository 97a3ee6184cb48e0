namespace GartaRa.Tests
{
	/// <summary>
	/// Runs every suite: exits 0 when all pass, 1 otherwise.
	/// </summary>
	public class Program
	{
		static int Main()
		{
			return NUnit.TextUI.TestRunner.Run(typeof(GartaRa.Tests.AllTests)) == 0 ? 0 : 1;
		}
	}
}
