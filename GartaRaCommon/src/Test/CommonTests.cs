using NUnit.Framework;

namespace GartaRa.Common.Test
{
	/// <summary>
	/// The suite of the common part.
	/// </summary>
	public class CommonTests : TestCase
	{
		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTest(PropertyTest.Suite);
				suite.AddTest(DockingTest.Suite);
				suite.AddTest(TeslaStandInTest.Suite);
				return suite;
			}
		}
	}
}
