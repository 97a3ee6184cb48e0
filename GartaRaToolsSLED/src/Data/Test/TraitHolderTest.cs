/*
 * Checks that a TestTraitHolder with no traits added still reports "IsObject", both through
 * HasTrait and in the list from GetTraits.
 */
using NUnit.Framework;

using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Data.Test
{
	public class TraitHolderTest : TestCase
	{

		public TraitHolderTest( string name ) : base( name )
		{
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite( typeof( TraitHolderTest ) );
				return suite;
			}
		}

		protected override void SetUp()
		{
		}

		protected override void TearDown()
		{
		}

		public void TestIsObjectTrait()
		{
			TestTraitHolder holder = new TestTraitHolder( "TestHolder" );

			Assertion.Assert( "HasTrait(\"IsObject\") returned false", holder.HasTrait( "IsObject" ) );
		}

		public void TestHasIsObjectInTraitList()
		{
			TestTraitHolder holder = new TestTraitHolder( "TestHolder" );

			bool foundIsObject = false;
			// The whole list is scanned, so the test passes wherever "IsObject" appears in it.
			foreach ( string trait in holder.GetTraits() )
			{
				if ( trait == "IsObject" )
				{
					foundIsObject = true;
				}
			}
			Assertion.Assert( "IsObject trait not found in list of traits", foundIsObject );
		}

	}
}
