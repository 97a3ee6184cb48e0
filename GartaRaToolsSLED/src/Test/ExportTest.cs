/*
 * Tests the mission export by building a fresh SLEDDoc for each test, saving it, and querying the
 * written XML with XPath. The Create and Add helpers build objects and chains of logic nodes, Save
 * writes and reloads a .mix, and Text and Id read the result, with Id mapping a name to its idmap
 * id. Most assertions compare ids found elsewhere in the file with what Id returns. SetUp and
 * TearDown must bracket every test because the tests share the temporary folder and the global
 * Settings.AdvancedMode flag.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Common.Asset;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Tools.SLED.Tesla;
using GartaRa.Tools.SLED.Tesla.CustomProperties;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// The export to the game, through the save that runs it: SLEDDoc.Serialize (advanced mode, a
/// .mix) and SerializeConvertToSLD. Files go to a folder under SLED's home that TearDown removes.
/// </summary>
public class ExportTest : TestCase
{
	private SLEDDoc doc;
	/// <summary>
	/// Ends with a slash, so file names are appended to it directly.
	/// </summary>
	private string m_sFolder;

	public ExportTest( String name ) : base( name ) {}

	/// <summary>
	/// The runner collects this class's public Test methods through AddTestSuite.
	/// </summary>
	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(ExportTest) );
			return suite;
		}
	}

	protected override void SetUp()
	{
		doc = new SLEDDoc();
		m_sFolder = App.TeslaDir + "ExportTest/";
		Directory.CreateDirectory( m_sFolder );
	}

	protected override void TearDown()
	{
		// The world is cleaned before the folder is deleted, so no object is left pointing into
		// it.
		doc.World.Cleanup();
		// TestConvertWritesMissionListAndBundle turns advanced mode off, and this restores it so
		// later tests save in advanced mode.
		Settings.AdvancedMode = true;
		Directory.Delete( m_sFolder, true );
	}

	private GameObject Create( string sName, string sType )
	{
		// Every object is placed at the same point, (0, 0, 500), and its type is looked up by
		// schema name; callers cast the result when they need a subtype such as
		// LinkableGameObject.
		return doc.World.CreateObject( sName, App.GameSchema.GetObjectTypeByName( sType ), new Vector3D( 0.0f, 0.0f, 500.0f ) );
	}

	/// <summary>
	/// Saves the document as a .mix and returns the file's root.
	/// </summary>
	private XmlElement Save()
	{
		// Uses a fixed name, so each call overwrites the previous save.
		string file = m_sFolder + "Export.mix";
		Assertion.Assert( doc.Serialize( file ) );
		XmlDocument x = new XmlDocument();
		x.Load( file );
		return x.DocumentElement;
	}

	private static string Text( XmlNode kRoot, string sPath )
	{
		// SelectSingleNode returns null when nothing matches, so a missing node fails the test
		// with an exception here instead of an assertion message.
		return kRoot.SelectSingleNode( sPath ).InnerText;
	}

	private static string Id( XmlNode kRoot, string sName )
	{
		// Returns the first idmap entry whose name matches, so the checks built on it assume each
		// exported name appears once in idmap.
		return Text( kRoot, "idmap/entry[name='" + sName + "']/id" );
	}

	private BasicNode Add( SLEDPage kPage, Type kType, BasicNode kAfter )
	{
		// Links the first output of kAfter to the new node's input, so repeated calls build a
		// straight chain from the page root.
		BasicNode kNode = doc.Logic.CreateBasicNode( kType );
		kPage.Nodes.Add( kNode );
		kAfter.Outputs[0].Add( kNode.Input );
		return kNode;
	}

	/// <summary>
	/// The ids of teslaobjects, teslagroups, the waypoint links and teslalogic's references
	/// are the ones idmap gives, every id is given once, and the sections come in the exporter's
	/// order at the end of the file.
	/// </summary>
	public void TestIdsAgreeWithIdMap()
	{
		GameObject plane = Create( "Lead", "P40" );
		GameObject truck = Create( "Truck", "Truck" );
		LinkableGameObject nav1 = (LinkableGameObject)Create( "Nav", "NavPoint" );
		// The tests below read the names back from nav1 and nav2 instead of reusing the "Nav"
		// passed to Create.
		LinkableGameObject nav2 = (LinkableGameObject)Create( "Nav", "NavPoint" );
		nav1.Next = nav2;
		doc.Groups.CreateNewGroup( "Convoy" ).Add( truck );
		SLEDPage page = doc.Logic.ActivePage;
		BlockingConditionalNode cond = (BlockingConditionalNode)Add( page, typeof(BlockingConditionalNode), page.Root );
		// The condition references the truck and the action references the plane, so the last two
		// checks test references inside teslalogic.
		Condition destroyed = (Condition)App.GameSchema.Conditions["Object Destroyed"].CreateInstance();
		((ObjectParameter)destroyed.Parameters["object"]).Item = truck;
		cond.Conditions.Add( destroyed );
		ActionSetNode act = (ActionSetNode)Add( page, typeof(ActionSetNode), cond );
		Statement destroy = App.GameSchema.Actions["Destroy Object"].CreateInstance();
		((ObjectParameter)destroy.Parameters["object"]).Item = plane;
		act.Actions.Add( destroy );

		XmlElement root = Save();

		Hashtable kUsed = new Hashtable();
		foreach ( XmlNode entry in root.SelectNodes( "idmap/entry" ) )
		{
			// Keys the table by id text, so a second entry with the same id fails here.
			Assertion.Assert( !kUsed.Contains( Text( entry, "id" ) ) );
			kUsed[Text( entry, "id" )] = entry;
		}
		// Four objects plus the Convoy group give five entries, so groups take ids from the same
		// idmap.
		Assertion.AssertEquals( 5, kUsed.Count );
		Assertion.AssertEquals( 4, root.SelectNodes( "teslaobjects/object" ).Count );
		foreach ( XmlNode obj in root.SelectNodes( "teslaobjects/object" ) )
		{
			Assertion.AssertEquals( Id( root, Text( obj, "name" ) ), Text( obj, "id" ) );
		}
		Assertion.AssertEquals( Id( root, "Truck" ), Text( root, "teslagroups/group[name='Convoy']/members/entry" ) );
		Assertion.AssertEquals( Id( root, nav2.Name ), Text( root, "teslaobjects/object[name='" + nav1.Name + "']/NextObject" ) );
		Assertion.AssertEquals( Id( root, nav1.Name ), Text( root, "teslaobjects/object[name='" + nav2.Name + "']/PreviousObject" ) );
		// The conditional node is the top datanode under teslalogic, and the action set following
		// it is nested inside its output1.
		Assertion.AssertEquals( Id( root, "Truck" ), Text( root, "teslalogic/datanode/conditions/andblock/condition/parameters/parameter/value" ) );
		Assertion.AssertEquals( Id( root, "Lead" ), Text( root, "teslalogic/datanode/output1/datanode/statements/statement/parameters/parameter/value" ) );

		string[] order = { "version", "missionproperties", "goals", "environmentfilename", "environmentobjects",
			"teslaobjects", "variables", "idmap", "teslagroups", "teslaaigroups", "teslatargetgroups",
			"teslaairfields", "teslalogic" };
		// The sections are matched against the last children of the root; with 15 children, iFirst
		// is 2 and children 2 through 14 are compared in order.
		int iFirst = root.ChildNodes.Count - order.Length;
		for ( int i = 0; i < order.Length; ++i )
		{
			Assertion.AssertEquals( order[i], root.ChildNodes[iFirst + i].Name );
		}
	}

	/// <summary>
	/// AI groups go to teslaaigroups and not teslagroups; priority groups go to
	/// teslaprioritygroups as well as teslagroups; an object of the environment goes to
	/// environmentobjects instead of teslaobjects but keeps its id.
	/// </summary>
	public void TestGroupKindsAndEnvironmentObjects()
	{
		GameObject plane = Create( "Lead", "P40" );
		GameObject truck = Create( "Truck", "Truck" );
		GameObject hangar = Create( "Hangar", "Hangar" );
		// The hangar is marked External, which is what the last three assertions test; its team of
		// 2 must come out as the text "2".
		hangar.External = true;
		hangar.Team = 2;
		doc.Groups.CreateNewGroup( "Plain" ).Add( truck );
		doc.Groups.CreateNewAIGroup( "Wing" ).Add( plane );
		// The truck belongs to both Plain and Escort, so one object can appear in several kinds of
		// group.
		doc.Groups.CreateNewPriorityGroup( "Escort" ).Add( truck );

		XmlElement root = Save();

		Assertion.AssertNotNull( root.SelectSingleNode( "teslagroups/group[name='Plain']" ) );
		Assertion.AssertNotNull( root.SelectSingleNode( "teslagroups/group[name='Escort']" ) );
		Assertion.AssertNull( root.SelectSingleNode( "teslagroups/group[name='Wing']" ) );
		Assertion.AssertEquals( 1, root.SelectNodes( "teslaaigroups/aigroup" ).Count );
		Assertion.AssertEquals( Id( root, "Lead" ), Text( root, "teslaaigroups/aigroup[name='Wing']/members/entry" ) );
		Assertion.AssertEquals( 1, root.SelectNodes( "teslaprioritygroups/prioritygroup" ).Count );
		Assertion.AssertEquals( Id( root, "Truck" ), Text( root, "teslaprioritygroups/prioritygroup[name='Escort']/members/entry" ) );

		Assertion.AssertNull( root.SelectSingleNode( "teslaobjects/object[name='Hangar']" ) );
		Assertion.AssertEquals( "2", Text( root, "environmentobjects/object[name='Hangar']/team" ) );
		Assertion.AssertNotNull( root.SelectSingleNode( "idmap/entry[name='Hangar']" ) );
	}

	/// <summary>
	/// Gates are numbered from 1 in page and node order (in the document too), a time delay
	/// is a Time Delay statement holding its length, and a sequence's start and end share its id.
	/// </summary>
	public void TestGateDelayAndSequence()
	{
		SLEDPage page = doc.Logic.ActivePage;
		// Page one is the chain root, cond, start, gate1, delay, gate2, end; page two is root,
		// cond, gate3.
		BasicNode cond = Add( page, typeof(BlockingConditionalNode), page.Root );
		SequenceStartNode start = (SequenceStartNode)Add( page, typeof(SequenceStartNode), cond );
		GateNode gate1 = (GateNode)Add( page, typeof(GateNode), start );
		TimeDelayNode delay = (TimeDelayNode)Add( page, typeof(TimeDelayNode), gate1 );
		delay.DelayLength = 7;
		GateNode gate2 = (GateNode)Add( page, typeof(GateNode), delay );
		SequenceEndNode end = (SequenceEndNode)Add( page, typeof(SequenceEndNode), gate2 );
		SLEDPage page2 = doc.Logic.AddNewPage();
		GateNode gate3 = (GateNode)Add( page2, typeof(GateNode), Add( page2, typeof(BlockingConditionalNode), page2.Root ) );
		// This ID is set before saving only to show that the export renumbers it: gate1 still
		// comes out as 1.
		gate1.GateID = 9;

		XmlElement root = Save();

		// The descendant axis is needed because each later node is nested inside the previous
		// node's output.
		XmlNodeList gates = root.SelectNodes( "teslalogic//datanode[type='Gate']/gateid" );
		Assertion.AssertEquals( 3, gates.Count );
		for ( int i = 0; i < 3; ++i )
		{
			Assertion.AssertEquals( (i + 1).ToString(), gates[i].InnerText );
		}
		// The export also writes the new numbers back to the nodes, so gate3 now holds 3 and end
		// holds its sequence's id.
		Assertion.AssertEquals( 3, gate3.GateID );
		Assertion.AssertEquals( "7", Text( root, "teslalogic//statement[template='Time Delay']/parameters/parameter[name='delaylength']/value" ) );
		Assertion.AssertEquals( "1", Text( root, "teslalogic//statement[template='Start Sequence']/parameters/parameter[name='id']/value" ) );
		Assertion.AssertEquals( "1", Text( root, "teslalogic//statement[template='End Sequence']/parameters/parameter[name='id']/value" ) );
		Assertion.AssertEquals( 1, end.SequenceID );
	}

	/// <summary>
	/// Parameters of any other type keep whatever value CreateInstance gave them. The variable name
	/// "score" must match the variable that TestEverySchemaStatementExports declares.
	/// </summary>
	private void Fill( Statement s, GameObject kObject, Goal kGoal, Airfield kAirfield )
	{
		foreach ( DictionaryEntry e in s.Parameters )
		{
			if ( e.Value is ObjectParameter )
			{
				((ObjectParameter)e.Value).Item = kObject;
			}
			else if ( e.Value is GoalParameter )
			{
				((GoalParameter)e.Value).Value = kGoal;
			}
			else if ( e.Value is VariableParameter )
			{
				((VariableParameter)e.Value).Value = "score";
			}
			else if ( e.Value is AirfieldParameter )
			{
				((AirfieldParameter)e.Value).Value = kAirfield;
			}
		}
	}

	/// <summary>
	/// Every action and condition of the shipped schema, with its parameters set, exports, the
	/// cutaway camera actions among them with the parameters the exporter reads; and a target
	/// group parameter, which no shipped statement has, is written as its idmap id.
	/// </summary>
	public void TestEverySchemaStatementExports()
	{
		GameObject plane = Create( "Lead", "P40" );
		// One goal, variable, airfield (bound to the plane) and target group are created so that
		// every parameter kind Fill sets has something to refer to.
		Goal goal = new Goal();
		goal.Name = "Win";
		doc.Goals.Add( goal );
		doc.Variables.Add( new Variable( "score", "" ) );
		Airfield af = new Airfield();
		af.Name = "Home";
		af.BoundObject = plane;
		doc.Airfields.Add( af );
		TargetGroup tg = new TargetGroup();
		tg.Name = "Targets";
		doc.TargetGroups.Add( tg );
		SLEDPage page = doc.Logic.ActivePage;
		BlockingConditionalNode cond = (BlockingConditionalNode)Add( page, typeof(BlockingConditionalNode), page.Root );
		ActionSetNode act = (ActionSetNode)Add( page, typeof(ActionSetNode), cond );
		// Every condition goes into the one conditional node's and-block and every action into the
		// one action set, so the counts below must equal the schema's counts.
		foreach ( ConditionTemplate t in App.GameSchema.Conditions )
		{
			Condition c = (Condition)t.CreateInstance();
			Fill( c, plane, goal, af );
			cond.Conditions.Add( c );
		}
		foreach ( StatementTemplate t in App.GameSchema.Actions )
		{
			Statement s = t.CreateInstance();
			Fill( s, plane, goal, af );
			act.Actions.Add( s );
		}

		XmlElement root = Save();

		Assertion.AssertEquals( App.GameSchema.Conditions.Count, root.SelectNodes( "teslalogic/datanode/conditions/andblock/condition" ).Count );
		Assertion.AssertEquals( App.GameSchema.Actions.Count, root.SelectNodes( "teslalogic//statements/statement" ).Count );
		XmlNode kCutaway = root.SelectSingleNode( "teslalogic//statement[template='Cutaway: Drop and Watch']/parameters" );
		Assertion.AssertNotNull( "no cutaway camera action", kCutaway );
		Assertion.AssertEquals( Id( root, "Lead" ), Text( kCutaway, "parameter[name='target']/value" ) );
		// This value is exported as written and is not converted to an id like the target
		// parameter.
		Assertion.AssertEquals( "0", Text( kCutaway, "parameter[name='placementvert']/value" ) );

		// No shipped statement has this parameter kind, so it is serialized directly. The IDTable
		// maps tg to 42, and the element is created from the saved document but never appended to
		// it.
		TargetGroupParameter p = new TargetGroupParameter();
		p.Value = tg;
		XmlElement param = root.OwnerDocument.CreateElement( "parameter" );
		IDTable kTable = new IDTable();
		kTable[tg] = 42;
		ParameterValueExporter.SerializeParameter( param, p, kTable );
		Assertion.AssertEquals( "42", Text( param, "value" ) );
	}

	/// <summary>
	/// A Modify Custom Properties action exports its object as the idmap id and its changes.
	/// </summary>
	public void TestCustomPropertiesExport()
	{
		GameObject plane = Create( "Lead", "P40" );
		SLEDPage page = doc.Logic.ActivePage;
		ActionSetNode act = (ActionSetNode)Add( page, typeof(ActionSetNode), Add( page, typeof(BlockingConditionalNode), page.Root ) );
		Statement s = App.GameSchema.Actions["Modify Custom Properties"].CreateInstance();
		// The object and changes live in the parameter's Data rather than in the parameter itself;
		// the export writes EditObject as target and each change under customproperties.
		CustomPropertiesData data = (CustomPropertiesData)((GameSpecificParameter)s.Parameters["PropertySet"]).Data;
		data.EditObject = plane;
		data.Changes.Add( new PropertyChange( "Health", "50" ) );
		act.Actions.Add( s );

		XmlElement root = Save();

		XmlNode kParams = root.SelectSingleNode( "teslalogic//statement[template='Modify Custom Properties']/parameters" );
		Assertion.AssertEquals( Id( root, "Lead" ), Text( kParams, "parameter[name='target']/value" ) );
		Assertion.AssertEquals( "50", Text( kParams, "parameter[name='properties']/customproperties/property[name='Health']/value" ) );
	}

	/// <summary>
	/// The advanced conversion writes the mission-list XML naming the mix and the bundle,
	/// the .mhx with the goals, and a bundle of five members that plain mode opens.
	/// </summary>
	public void TestConvertWritesMissionListAndBundle()
	{
		Create( "Lead", "P40" );
		Goal goal = new Goal();
		goal.Name = "Win";
		doc.Goals.Add( goal );
		// A localization file with a single item is created inside the test folder and registered
		// by its path relative to TeslaDir, since m_sFolder is TeslaDir plus "ExportTest/".
		string sTGL = m_sFolder + "strings.tgl";
		LocalizationDatabase db = LocalizationDatabase.Create( sTGL );
		db.DatabaseFilename = sTGL;
		db.Items.Add( new LocalizationItem( "MissionName", "Export" ) );
		db.Save( false );
		doc.MissionProperties.TGLFiles.Add( "ExportTest/strings.tgl" );
		string bundle = m_sFolder + "Converted.sld";

		// Created before the try block so the finally block can clean it up even when the
		// conversion assertion fails.
		SLEDDoc read = new SLEDDoc();
		try
		{
			Assertion.Assert( doc.SerializeConvertToSLD( bundle ) );
			XmlDocument x = new XmlDocument();
			// The mission list and the .mhx are read by relative path, so they are written to the
			// working directory and named after the bundle's base name.
			x.Load( "Converted.xml" );
			Assertion.AssertEquals( "Custom/Converted.mix", Text( x.DocumentElement, "Filename" ) );
			Assertion.AssertEquals( "Custom/Converted.sld", Text( x.DocumentElement, "Zip" ) );
			Assertion.AssertEquals( "1", Text( x.DocumentElement, "ProtectedUserCreated" ) );
			x.Load( "Converted.mhx" );
			Assertion.AssertEquals( "Win", Text( x.DocumentElement, "goals/goal/name" ) );
			doc.RemoveSLDFiles();

			// The bundle is read back in plain mode, which TearDown switches off again. The checks
			// that follow require no logged errors, a description .tgl, and the Lead object.
			Settings.AdvancedMode = false;
			read.Unserialize( bundle );
			Assertion.AssertEquals( 0, App.ErrorLog.Count );
			Assertion.Assert( File.Exists( "Converted_desc.tgl" ) );
			Assertion.AssertNotNull( read.World.GetObject( "Lead" ) );
		}
		finally
		{
			// Cleanup for both documents runs even when an assertion throws.
			doc.RemoveSLDFiles();
			read.RemoveSLDFiles();
			read.World.Cleanup();
		}
	}

	/// <summary>
	/// Saving an .evx writes the environment file and has the renderer save its terrain.
	/// </summary>
	public void TestEnvironmentSavedWithTerrain()
	{
		string evx = m_sFolder + "env.evx";
		// A minimal environment file whose relative Terrain path points into the test folder.
		File.WriteAllText( evx, "<Environment><Terrain>ExportTest/env.ter</Terrain><Sun><R>1</R><G>1</G><B>1</B></Sun><OceanHeight>0</OceanHeight></Environment>" );
		doc.Filename = evx;
		doc.World.EnvironmentFilename = evx;

		Assertion.Assert( doc.Serialize( evx ) );

		// The terrain file appears under m_sFolder, so the relative Terrain path is resolved
		// against TeslaDir. Saving keeps that path unchanged and adds an objects element.
		Assertion.Assert( File.Exists( m_sFolder + "env.ter" ) );
		XmlDocument x = new XmlDocument();
		x.Load( evx );
		Assertion.AssertEquals( "ExportTest/env.ter", Text( x.DocumentElement, "Terrain" ) );
		Assertion.AssertNotNull( x.DocumentElement.SelectSingleNode( "objects" ) );
	}
}
}
