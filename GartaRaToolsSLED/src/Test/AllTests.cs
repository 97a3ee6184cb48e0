/*
 * Gathers ten SLED test suites into one NUnit suite, from document and save/load checks through
 * export, groups, logic and vegetation tests.
 */
using NUnit.Framework;

using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Test
{
	/// <summary>
	/// Tests the SLED Document.
	/// </summary>
	public class AllTests : TestCase
	{
		public static NUnit.Framework.ITest Suite
		{
			get
			{
				// Each read of Suite builds a new TestSuite, so callers never share one instance.
				TestSuite suite = new TestSuite();

				suite.AddTest(SLEDDocTest.Suite);
				suite.AddTest(SaveAndLoadTest.Suite);
				suite.AddTest(DocumentTest.Suite);
				suite.AddTest(ExportTest.Suite);
				suite.AddTest(EnvironmentTest.Suite);
				suite.AddTest(GroupsTest.Suite);
				suite.AddTest(PlacementTest.Suite);
				suite.AddTest(LogicTest.Suite);
				suite.AddTest(ToolsTest.Suite);
				suite.AddTest(VegetationTest.Suite);

				return suite;
			}
		}

	}
}
