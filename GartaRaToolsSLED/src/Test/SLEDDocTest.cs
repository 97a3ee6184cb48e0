/*
 * Checks the variable list of a new SLEDDoc in NUnit's TestCase style: Suite gathers the
 * Test-prefixed methods, and each runs between SetUp, which builds a fresh document, and TearDown,
 * which cleans up that document's World.
 */
using System;

using NUnit.Framework;

using GartaRa.Tools.SLED.Data;


namespace GartaRa.Tools.SLED.Test
{

public class SLEDDocTest : TestCase
{
 	private SLEDDoc doc = null;
	
	public SLEDDocTest( String name ) : base( name ) {}
	
	protected override void SetUp()
	{
		// A new document per test means every test starts with an empty Variables list, as
		// TestVariables expects.
		doc = new SLEDDoc();

	}
	
	protected override void TearDown()
	{
		doc.World.Cleanup();
		doc = null;
	}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			
			suite.AddTestSuite( typeof(SLEDDocTest) );

			return suite;
		}
	}
	
	// Actual tests
	public void TestVariables()
	{	
		Assertion.AssertNotNull( doc.Variables );
		Assertion.AssertEquals( doc.Variables.Count, 0);
	}
	
	public void TestVariableAdd()
	{
		Variable newvar = new Variable();
		newvar.Name = "testvar";
		newvar.Value = 52.0f;
		
		doc.Variables.Add( newvar );
		Assertion.AssertEquals( doc.Variables.Contains( newvar ), true );
		Assertion.AssertEquals( doc.Variables.IndexOf( newvar ), 0 );
		
		doc.Variables.Remove( newvar );
		Assertion.AssertEquals( doc.Variables.Count, 0);
		
	}
	
	public void TestVariableCount()
	{
		Assertion.AssertEquals( doc.Variables.Count, 0);
		
		for ( int i = 0; i < 10; i ++ )
			doc.Variables.Add( new Variable() );
		
		Assertion.AssertEquals( doc.Variables.Count, 10);
		
		// Removing index 0 until Count is zero empties the list whatever its length; each removal
		// shifts the remaining items down by one.
		while ( doc.Variables.Count > 0 )
			doc.Variables.RemoveAt( 0 );
		
		Assertion.AssertEquals( doc.Variables.Count, 0);
	}
	
	public void TestVariableFindByName()
	{
		Variable newvar1 = new Variable();
		newvar1.Name = "testvar1";
		
		Variable newvar2 = new Variable();
		newvar2.Name = "testvar2";
		
		Variable newvar3 = new Variable();
		newvar3.Name = "testvar3";
		
		Variable newvar4 = new Variable();
		newvar4.Name = "testvar4";
		
		doc.Variables.Add( newvar1 );
		doc.Variables.Add( newvar2 );
		doc.Variables.Add( newvar3 );
		
		Assertion.AssertEquals( doc.Variables.IndexOfByName("testvar2"), 1 );
		// newvar4 is named but never added, so its name is absent and IndexOfByName gives -1;
		// testvar2 was added second, so its index is 1.
		Assertion.AssertEquals( doc.Variables.IndexOfByName("testvar4"), -1 );
	}
	
}
}
