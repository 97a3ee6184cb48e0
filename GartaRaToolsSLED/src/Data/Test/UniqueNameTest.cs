/*
 * Checks that MakeUniqueNodeName returns a different name for the same requested name once a node
 * named with the first result sits on the active page. SetUp creates a new GameLogic for each
 * test.
 */
using NUnit.Framework;

using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Data.Test
{
	public class UniqueNameTest : TestCase
	{
		GameLogic Logic = null;
		string    testname = "TestName";

		public UniqueNameTest( string name ) : base( name )
		{
		}

		protected override void SetUp()
		{
			this.Logic = new GameLogic();
		}

		protected override void TearDown()
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite( typeof( UniqueNameTest ) );
				return suite;
			}
		}

		public void TestSimpleUniqueName()
		{
			//MakeUniqueNode
			string uniquename = this.Logic.MakeUniqueNodeName( this.testname );

			BasicNode node = new BlockingConditionalNode();
			node.Name      = uniquename;
			// Adding the node to the active page is what makes the second call return a different
			// name.
			this.Logic.ActivePage.Nodes.Add( node );

			//MakeUniqueNode
			string uniquename1 = this.Logic.MakeUniqueNodeName( this.testname );

			//Both names should be different
			Assertion.Assert("Name's should not be equal", uniquename != uniquename1);

		}
	}
}
