/*
 * Nests this namespace's AllTests suite with the Data and Schema AllTests suites, giving one
 * top-level NUnit suite that runs all three.
 */
using NUnit.Framework;

using GartaRa;
using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Test
{
	public class MasterTest : TestCase
	{
		public static NUnit.Framework.ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTest(AllTests.Suite);
				suite.AddTest(GartaRa.Tools.SLED.Data.Test.AllTests.Suite);
				suite.AddTest(GartaRa.Tools.SLED.Schema.Test.AllTests.Suite);

				return suite;
			}
		}
	}
}
