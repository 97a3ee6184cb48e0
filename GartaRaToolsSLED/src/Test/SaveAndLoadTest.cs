using System;

using NUnit.Framework;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// Every test in this fixture reads the same pair of documents built in SetUp: doc is filled in
/// memory, then written to disk and read back into readDoc, so each assertion compares the
/// in-memory state with the reloaded one.
/// </summary>
public class SaveAndLoadTest : TestCase
{
	private string testObject2Name;
	private SLEDDoc	doc = null;
	private SLEDDoc readDoc = null;
	
	private string testvarName = "testvar1";
	private string testGoalName = "My test goal";
	private string testGroupName = "Test Group";
	private string testObject1Name = "TestObject";
	
	public SaveAndLoadTest( String name ) : base( name ) {}
	
	protected override void SetUp()
	{
		// The schema has to be loaded before anything below asks it for object types, conditions
		// or actions.
		App.LoadGameSchema();
		doc = new SLEDDoc();
		readDoc = new SLEDDoc();
		
	
		// Populate the doc
		
		// Make some variables
		Variable firstVar = new Variable();
		firstVar.Name = testvarName;
		Variable secondVar = new Variable();
		secondVar.Name = "another test var";

		doc.Variables.Add(firstVar);
		doc.Variables.Add(secondVar);
		
		// Make some goals
		Goal goal1 = new Goal();
		goal1.Name = testGoalName;
		goal1.GoalType = Goal.GoalTypes.Secondary;
		
		doc.Goals.Add(goal1);
				
		// Make some objects
		GameObject obj1 = doc.World.CreateObject( testObject1Name, App.GameSchema.GetObjectTypeByName("P40"), new Belief.Math3D.Vector3D(0.0f,1.0f,2.0f) );
		// Both objects are given the same requested name, so the second one must come back under a
		// different name for the two to coexist.
		GameObject obj2 = doc.World.CreateObject( testObject1Name, App.GameSchema.GetObjectTypeByName("P40"), new Belief.Math3D.Vector3D(-5.0f,10.0f,4000.0f) );
		// The name is read back from the object, because it is not the requested name once the
		// first object holds it.
		testObject2Name = obj2.Name; // This ensures that we are testing unique naming

		
		// Make some groups
		TraitHolderGroup group1 = doc.Groups.CreateNewGroup( testGroupName );
		group1.Add(obj1);
		
		// Make some logic stuff
		SLEDPage defPage = doc.Logic.ActivePage;
		// A new page already holds a root node at index 0, so the nodes added below end up at
		// indexes 1 to 4 in the order they are added.
		RootNode rn = (RootNode)defPage.Nodes[0];
		
		// Create nodes
		
		// Create and connect the first blocking conditional node
		BlockingConditionalNode bn1 = (BlockingConditionalNode)doc.Logic.CreateBasicNode( typeof(BlockingConditionalNode) );
		// This uses the first two conditions and the first action in the schema, so the schema
		// must define at least two conditions and one action.
		bn1.Conditions.Add( (Condition)App.GameSchema.Conditions[0].CreateInstance() );
		defPage.Nodes.Add( bn1 );
		rn.Outputs[0].Add( bn1.Input );
		
		// Create and connect the first branching conditional node
		BranchingConditionalNode bn2 = (BranchingConditionalNode)doc.Logic.CreateBasicNode( typeof(BranchingConditionalNode) );
		bn2.Conditions.Add( (Condition)App.GameSchema.Conditions[1].CreateInstance() );
		defPage.Nodes.Add( bn2 );
		bn1.Outputs[0].Add( bn2.Input );
		
		// Create and connect the first action set node
		ActionSetNode asn1 = (ActionSetNode)doc.Logic.CreateBasicNode( typeof(ActionSetNode) );
		asn1.Actions.Add( App.GameSchema.Actions[0].CreateInstance() );
		defPage.Nodes.Add( asn1 );
		bn2.Outputs[0].Add( asn1.Input );
		
		// Create and connect the first time delay node
		TimeDelayNode td1 = (TimeDelayNode)doc.Logic.CreateBasicNode( typeof(TimeDelayNode) );
		td1.DelayLength = 10;
		defPage.Nodes.Add( td1 );
		// The branching node's second output goes through the delay, and both paths end at the
		// same action set node, so one input ends up with two incoming links.
		bn2.Outputs[1].Add( td1.Input );
		td1.Outputs[0].Add( asn1.Input );
		
		// Create a new page
		SLEDPage page2 = doc.Logic.AddNewPage();
		BasicNode bn3 = doc.Logic.CreateBasicNode( typeof(BlockingConditionalNode) );
		page2.Nodes.Add( bn3 );
		// The root node of the second page is fetched after bn3 is added, and it is still at index
		// 0.
		RootNode rn2 = (RootNode)page2.Nodes[0];
		rn2.Outputs[0].Add( bn3.Input );
		
		// Serialize and unserialize
		string testMissionName = App.TeslaDir + @"Missions/TestMission.mix";
		doc.Serialize( testMissionName );
		readDoc.Unserialize( testMissionName );
	}
	
	protected override void TearDown()
	{
		// Both documents own world objects, and each one is cleaned up separately.
		doc.World.Cleanup();
		readDoc.World.Cleanup();
		doc = null;
		readDoc = null;
	}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			
			suite.AddTestSuite( typeof(SaveAndLoadTest) );

			return suite;
		}
	}
	
	// Actual tests

	public void TestSaveAndLoadVariables()
	{	
		// Make sure something is there before running the test.
		Assertion.AssertEquals(2, doc.Variables.Count);
		
		// Now check to see if the read doc has the same items
		Assertion.AssertEquals(2, readDoc.Variables.Count);
		// This checks only the first variable, so it relies on saving and loading keeping the
		// variables in order.
		Assertion.AssertEquals(testvarName, readDoc.Variables[0].Name);
	}
	
	public void TestSaveAndLoadGoals()
	{	
		// Make sure something is there before running the test.
		Assertion.AssertEquals(1, doc.Goals.Count);
		
		// Now check to see if the read doc has the same items
		Assertion.AssertEquals(1, readDoc.Goals.Count);
		Assertion.AssertEquals(testGoalName, readDoc.Goals[0].Name);
		Assertion.AssertEquals(Goal.GoalTypes.Secondary, readDoc.Goals[0].GoalType);
	}
	
	
	public void TestSaveAndLoadObjects()
	{	
		// Make sure something is there before running the test.
		Assertion.AssertEquals(2, doc.World.Objects.Count);
		
		// Now check to see if the read doc has the same items
		Assertion.AssertEquals(2, readDoc.World.Objects.Count);
		// A lookup of a name that was never created must return null and must not match the
		// nearest object.
		Assertion.AssertNull( readDoc.World.GetObject("blah blah blah") ); // make sure naming unique
		Assertion.AssertNotNull( readDoc.World.GetObject(testObject1Name) );
		Assertion.AssertNotNull( readDoc.World.GetObject(testObject2Name) );
	}
	
	
	public void TestSaveAndLoadGroups()
	{	
		// Make sure something is there before running the test.
		Assertion.AssertNotNull( doc.Groups[testGroupName] );
		
		// Now check to see if the read doc has the same items
		TraitHolderGroup group =  readDoc.Groups[testGroupName];
		Assertion.AssertNotNull( group );
		Assertion.AssertEquals(1, group.Count);
		// Only obj1 was put in the group, so its one member must reload under the name that was
		// requested first.
		Assertion.AssertEquals(testObject1Name, ( group[0] ).Name );
	}
	
	public void TestSaveAndLoadLogic()
	{	
		// Make sure something is there before running the test.
		Assertion.AssertEquals(2, doc.Logic.Pages.Count);
		// This is five nodes: the root node plus the four added in SetUp. The second page holds
		// its root node plus bn3.
		Assertion.AssertEquals(5, doc.Logic.Pages[0].Nodes.Count);
		Assertion.AssertEquals(2, doc.Logic.Pages[1].Nodes.Count);
		
		
		// Now check to see if the read doc has the same items
		Assertion.AssertEquals(2, readDoc.Logic.Pages.Count);
		Assertion.AssertEquals(5, readDoc.Logic.Pages[0].Nodes.Count);
		Assertion.AssertEquals(2, readDoc.Logic.Pages[1].Nodes.Count);

	}
	
	public void TestLogicComponents()
	{
		// Make sure something is there before running the test.
		BlockingConditionalNode bn1 = (BlockingConditionalNode)doc.Logic.Pages[0].Nodes[1];
		BranchingConditionalNode bn2 = (BranchingConditionalNode)doc.Logic.Pages[0].Nodes[2];
		ActionSetNode asn1 = (ActionSetNode)doc.Logic.Pages[0].Nodes[3];
		TimeDelayNode td1 = (TimeDelayNode)doc.Logic.Pages[0].Nodes[4];
		
		Assertion.AssertEquals( 1, bn1.Conditions.Count );
		Assertion.AssertEquals( 1, bn2.Conditions.Count );
		Assertion.AssertEquals( 1, asn1.Actions.Count );
		Assertion.AssertEquals( 10, td1.DelayLength );
		
		
		// Now check to see if the read doc has the same items
		BlockingConditionalNode bn1r = (BlockingConditionalNode)readDoc.Logic.Pages[0].Nodes[1];
		BranchingConditionalNode bn2r = (BranchingConditionalNode)readDoc.Logic.Pages[0].Nodes[2];
		ActionSetNode asn1r = (ActionSetNode)readDoc.Logic.Pages[0].Nodes[3];
		TimeDelayNode td1r = (TimeDelayNode)readDoc.Logic.Pages[0].Nodes[4];
		
		Assertion.AssertEquals( 1, bn1r.Conditions.Count );
		Assertion.AssertEquals( 1, bn2r.Conditions.Count );
		Assertion.AssertEquals( 1, asn1r.Actions.Count );
		Assertion.AssertEquals( 10, td1r.DelayLength );

	}
	
	
	public void TestPage2Connection()
	{
		// The Length on Outputs[0] counts the links from the second page's root node, which should
		// be exactly one, to bn3.
		Assertion.AssertEquals( "Root node did not have an output connection to the blocking conditoinal", 1, doc.Logic.Pages[1].Nodes[0].Outputs[0].Length );
		Assertion.AssertEquals( "Root node did not have an output connection to the blocking conditoinal", 1, readDoc.Logic.Pages[1].Nodes[0].Outputs[0].Length );
	}
	
}
}
