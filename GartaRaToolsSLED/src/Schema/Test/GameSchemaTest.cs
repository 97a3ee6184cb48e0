/*
 * Checks that the game schema loads from App.TeslaDir both with and without a trailing separator,
 * and that each load has enough actions, conditions, object categories and object types. Suite
 * wraps a single named instance, and the RunTest override sends it straight to TestLoadSchema.
 */
using System;
using NUnit.Framework;

namespace GartaRa.Tools.SLED.Schema.Test
{
	public class GameSchemaTest : TestCase
	{
		//---------------------------------------------------------------------
		// constructors
		//---------------------------------------------------------------------
		
		public GameSchemaTest(String name) : base(name)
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
				suite.AddTest(new GameSchemaTest("game schema test")); 
				return suite; 
			} 
		}

		//---------------------------------------------------------------------
		// public methods
		//---------------------------------------------------------------------

		protected override void RunTest() 
		{
			TestLoadSchema();
		}

		public void TestLoadSchema()
		{
			// TrimEnd removes any trailing '/' or '\\', so the two loads differ only in the
			// trailing separator, and the same checks are then run on both results.
			GameSchema l_GameSchema=GameSchema.LoadGameSchema(App.TeslaDir.TrimEnd('/', '\\'));
			GameSchema l_GameSchemaWithSlash=GameSchema.LoadGameSchema(App.TeslaDir);
			
			Assertion.AssertNotNull(l_GameSchema);
			Assertion.AssertNotNull(l_GameSchemaWithSlash);
			// These are lower bounds, not exact counts: more than five actions and conditions and
			// more than two categories and types pass. The second block reuses the same messages,
			// so the message alone does not show which load failed.
			Assertion.Assert("Not enough actions",l_GameSchema.Actions.Count>5);
			Assertion.Assert("Not enough conditions", l_GameSchema.Conditions.Count>5);
			Assertion.Assert("Not enough object categories", l_GameSchema.ObjectCategories.Count>2);
			Assertion.Assert("Not enough object types", l_GameSchema.ObjectTypes.Count>2);
			Assertion.Assert("Not enough actions",l_GameSchemaWithSlash.Actions.Count>5);
			Assertion.Assert("Not enough conditions", l_GameSchemaWithSlash.Conditions.Count>5);
			Assertion.Assert("Not enough object categories", l_GameSchemaWithSlash.ObjectCategories.Count>2);
			Assertion.Assert("Not enough object types", l_GameSchemaWithSlash.ObjectTypes.Count>2);
		}
	}
}
