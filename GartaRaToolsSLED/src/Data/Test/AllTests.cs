/*
 * Builds one NUnit suite from the data test classes, so a runner can run all of them together
 * through the static Suite property.
 */
using NUnit.Framework;

namespace GartaRa.Tools.SLED.Data.Test
{
	public class AllTests : TestCase
	{
		public static ITest Suite
		{
			get
			{
				// A new suite is built on each read, so callers never share or grow one instance.
				TestSuite suite = new TestSuite();

                // Each suite is added through its own Suite property.
                suite.AddTest(ConditionalNodeTest.Suite);
				suite.AddTest( DataTest.Suite );
				suite.AddTest( GlobalVarTest.Suite );
				suite.AddTest( TraitHolderGroupTest.Suite );
				suite.AddTest( UniqueNameTest.Suite );
				suite.AddTest( TraitHolderTest.Suite );
				suite.AddTest( SLEDPageTest.Suite );

				return suite;
			}
		}
	}
}
