/*
 * Gathers the schema tests into one NUnit suite. Each read of the static Suite property builds a
 * new TestSuite that contains only the GameSchemaTest suite.
 */
using NUnit.Framework;

namespace GartaRa.Tools.SLED.Schema.Test
{
	public class AllTests : TestCase
	{
		//---------------------------------------------------------------------
		// constructor
		//---------------------------------------------------------------------

		public AllTests()
		{
		}

		//---------------------------------------------------------------------
		// properties
		//---------------------------------------------------------------------
		
		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite(); 
				suite.AddTest(GameSchemaTest.Suite); 
				return suite; 
			} 
		}
	}
}
