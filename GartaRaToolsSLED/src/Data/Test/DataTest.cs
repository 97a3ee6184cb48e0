/*
 * Holds one test that always passes; SetUp and TearDown do nothing, and Suite gathers the test
 * methods through AddTestSuite.
 */
using NUnit.Framework;

namespace GartaRa.Tools.SLED.Data.Test
{	
	public class DataTest : TestCase
	{

		public DataTest( string name ) : base( name )
		{
		}

		/// <summary>
		/// Sets up Variables for all test cases
		/// </summary>
		protected override void SetUp()
		{
		}

		protected override void TearDown()
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite( typeof( DataTest ) );
				return suite;
			}
		}

        public void TestNull()
        {
            Assertion.Assert(true);
        }
	}
}
