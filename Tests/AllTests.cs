/*
 * Gathers the core, common and SLED test suites into one suite, the one Program hands to the NUnit
 * text runner.
 */
using NUnit.Framework;

namespace GartaRa.Tests
{
	/// <summary>
	/// The suites of every part.
	/// </summary>
	public class AllTests : TestCase
	{
		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTest(GartaRa.Test.CoreTests.Suite);
				suite.AddTest(GartaRa.Common.Test.CommonTests.Suite);
				suite.AddTest(GartaRa.Tools.SLED.Test.MasterTest.Suite);
				return suite;
			}
		}
	}
}
