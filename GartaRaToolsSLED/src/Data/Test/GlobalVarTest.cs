/*
 * Checks that the global variable collection matches the schema's global variable count after
 * App.Init. Also checks that a renamed variable survives a save to, and load from, a test file in
 * the Missions folder.
 */
using System;

using NUnit.Framework;

namespace GartaRa.Tools.SLED.Data.Test
{
	public class GlobalVarTest : TestCase
	{
		public GlobalVarTest(string name) : base(name)
		{}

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
				suite.AddTestSuite( typeof( GlobalVarTest ) );
				return suite;
			}
		}

		public void TestCollectionSize()
		{
			App.Init( );

			Assertion.AssertEquals( App.GameSchema.NumGlobalVariables, App.GlobalVariables.Count );
		}

		public void TestCollectionSaveAndLoad()
		{
			GlobalVarCollection Saved = new GlobalVarCollection();
			string sTestCollection = App.TeslaDir + "Missions/TestMissVars.xml";

			// Needs at least six variables in a new collection.
			Variable Var = Saved[5];
			Var.Name = "TestCollectionSaveAndLoad";

			Saved.Save( sTestCollection );
			
			GlobalVarCollection Loaded = new GlobalVarCollection();
			Loaded.Load( sTestCollection );

			// The reloaded collection must have as many entries as the schema defines, and entry 5
			// must keep its name.
			Assertion.AssertEquals( App.GameSchema.NumGlobalVariables, Loaded.Count );
			Variable LoadedVar = Loaded[5];

			Assertion.AssertEquals( "TestCollectionSaveAndLoad", LoadedVar.Name );

		}

	
	}
}
