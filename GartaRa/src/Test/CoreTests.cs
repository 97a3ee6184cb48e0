/*
 * Combines the static Suite of MathTest and of CollectionsTest into one NUnit suite that Suite
 * returns, built anew on each read.
 */
using NUnit.Framework;

namespace GartaRa.Test
{
	/// <summary>
	/// All tests of GartaRa.dll.
	/// </summary>
	public class CoreTests : TestCase
	{
		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTest(MathTest.Suite);
				suite.AddTest(CollectionsTest.Suite);
				return suite;
			}
		}
	}
}
