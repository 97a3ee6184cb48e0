using System;
using System.Windows.Forms;
using System.Xml;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Widgets;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// Groups, AI and priority groups, formations, target groups and airfields, through the classes
/// that the Groups, Target Groups and Airfields palettes call. Objects live in a document of
/// their own; the palettes' naming and the group type change work on the open document.
/// </summary>
public class GroupsTest : TestCase
{
	private SLEDDoc doc = null;
	private SLEDDoc readDoc = null;
	private GameObject plane1, plane2, plane3, hangar;
	private LinkableGameObject nav1, nav2;
	private string file;

	public GroupsTest( String name ) : base( name ) {}

	protected override void SetUp()
	{
		doc = new SLEDDoc();
		plane1 = doc.World.CreateObject( "Lead", App.GameSchema.GetObjectTypeByName("P40"), Vector3D.CreateVector3D(100.0f, 0.0f, 200.0f) );
		plane2 = doc.World.CreateObject( "Wingman", App.GameSchema.GetObjectTypeByName("P40"), Vector3D.CreateVector3D(0.0f, 0.0f, 0.0f) );
		plane3 = doc.World.CreateObject( "Wingman", App.GameSchema.GetObjectTypeByName("P40"), Vector3D.CreateVector3D(0.0f, 0.0f, 0.0f) );
		hangar = doc.World.CreateObject( "Hangar", App.GameSchema.GetObjectTypeByName("Hangar"), Vector3D.CreateVector3D(500.0f, 0.0f, 0.0f) );
		nav1 = (LinkableGameObject)doc.World.CreateObject( "Nav", App.GameSchema.GetObjectTypeByName("NavPoint"), Vector3D.CreateVector3D(0.0f, 0.0f, 900.0f) );
		nav2 = (LinkableGameObject)doc.World.CreateObject( "Nav", App.GameSchema.GetObjectTypeByName("NavPoint"), Vector3D.CreateVector3D(0.0f, 0.0f, 1200.0f) );
		file = App.TeslaDir + "Missions/GroupsTest.mix";
	}

	protected override void TearDown()
	{
		doc.World.Cleanup();
		if (readDoc != null)
		{
			readDoc.World.Cleanup();
		}
		doc = null;
		readDoc = null;
	}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(GroupsTest) );
			return suite;
		}
	}

	private void SaveAndReopen()
	{
		System.IO.File.Delete( file );
		doc.Serialize( file );
		readDoc = new SLEDDoc();
		readDoc.Unserialize( file );
	}

	private static void Near( float expected, float actual )
	{
		Assertion.AssertEquals( Math.Round( expected, 2 ), Math.Round( actual, 2 ) );
	}

	private XmlNode Saved( string path )
	{
		XmlDocument x = new XmlDocument();
		x.Load( file );
		return x.DocumentElement.SelectSingleNode( path );
	}

	/// <summary>
	/// Members dragged in as Mission Objects drags them; the AI settings and members come
	/// back from the .mix, and the group is exported with its formation's index.
	/// </summary>
	public void TestAIGroupSavedAndReopened()
	{
		AIGroup g = doc.Groups.CreateNewAIGroup( "Wing" );
		foreach (GameObject o in new GameObject[] { plane1, plane2 })
		{
			DragEventArgs e = new DragEventArgs( new DataObject( o ), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None );
			ITraitHolder th = TraitHolderUtils.ExtractTraitHolderFromDragEvent( e );
			Assertion.Assert( g.CanAccept( th ) );
			g.Add( th );
		}
		Assertion.Assert( "a hangar has no AI", !g.CanAccept( hangar ) );
		g.Formation = "Line Abreast";
		g.WavePoint = nav1;
		g.WaveCount = 3;
		g.RespawnRadius = 250.0f;
		g.Incremental = true;
		g.DelayLength = 7;

		SaveAndReopen();

		AIGroup r = (AIGroup)readDoc.Groups[g.Name];
		Assertion.AssertEquals( 2, r.Count );
		Assertion.AssertEquals( plane1.Name, r[0].Name );
		Assertion.AssertEquals( plane2.Name, r[1].Name );
		Assertion.AssertEquals( "Line Abreast", r.Formation );
		Assertion.AssertEquals( nav1.Name, r.WavePoint.Name );
		Assertion.AssertEquals( 3, r.WaveCount );
		Near( 250.0f, r.RespawnRadius );
		Assertion.Assert( r.Incremental );
		Assertion.AssertEquals( 7, r.DelayLength );
		Assertion.AssertEquals( "1", Saved( "teslaaigroups/aigroup/formation" ).InnerText );
		Assertion.AssertEquals( 2, Saved( "teslaaigroups/aigroup/members" ).ChildNodes.Count );
	}

	private void Click( GroupsDlg dlg, string menu )
	{
		TestHelpers.ClickMenu( dlg, menu );
	}

	/// <summary>
	/// The right-click menu turns a group into an AI group, a priority group and back; the
	/// members go along and the logic's references follow the new group.
	/// </summary>
	public void TestGroupTypeChanges()
	{
		SLEDDoc active = MainForm.ActiveSLEDDoc;
		GroupsDlg dlg = new GroupsDlg();
		dlg.Document = active;
		TraitHolderGroup g = active.Groups.CreateNewGroup( "Convoy" );
		g.Add( plane1 );
		g.Add( plane2 );
		BlockingConditionalNode condNode = (BlockingConditionalNode)active.Logic.CreateBasicNode( typeof(BlockingConditionalNode) );
		Condition c = (Condition)App.GameSchema.Conditions["Object Destroyed"].CreateInstance();
		((ObjectParameter)c.Parameters["object"]).Item = g;
		condNode.Conditions.Add( c );
		ActionSetNode actNode = (ActionSetNode)active.Logic.CreateBasicNode( typeof(ActionSetNode) );
		Statement s = App.GameSchema.Actions["Set AI"].CreateInstance();
		((ObjectParameter)s.Parameters["target"]).Item = g;
		actNode.Actions.Add( s );
		active.Logic.ActivePage.Nodes.Add( condNode );
		active.Logic.ActivePage.Nodes.Add( actNode );
		try
		{
			dlg.ActiveGroup = g;
			Click( dlg, "menuAIGroup" );
			AIGroup ai = (AIGroup)active.Groups["Convoy"];
			Assertion.AssertEquals( 2, ai.Count );
			Assertion.Assert( ai.Contains( plane1 ) && ai.Contains( plane2 ) );
			Assertion.Assert( ai == ((ObjectParameter)c.Parameters["object"]).Item );
			Assertion.Assert( ai == ((ObjectParameter)s.Parameters["target"]).Item );

			dlg.ActiveGroup = ai;
			Click( dlg, "menuAIGroup" );
			TraitHolderGroup back = active.Groups["Convoy"];
			Assertion.Assert( !(back is AIGroup) );
			Assertion.AssertEquals( 2, back.Count );

			dlg.ActiveGroup = back;
			Click( dlg, "menuPriorityGroup" );
			PriorityGroup p = (PriorityGroup)active.Groups["Convoy"];
			Assertion.AssertEquals( 1, p.Priority );
			Assertion.AssertEquals( 2, p.Count );
			Assertion.Assert( p == ((ObjectParameter)s.Parameters["target"]).Item );
		}
		finally
		{
			active.Logic.ActivePage.Nodes.Remove( condNode );
			active.Logic.ActivePage.Nodes.Remove( actNode );
			active.Groups.RemoveGroup( "Convoy" );
			dlg.Document = null;
		}
	}

	/// <summary>
	/// A priority group comes back as one from the .mix and is exported to teslaprioritygroups.
	/// </summary>
	public void TestPriorityGroupSavedAndExported()
	{
		TraitHolderGroup g = doc.Groups.CreateNewPriorityGroup( "Escort" );
		g.Add( plane3 );

		SaveAndReopen();

		Assertion.Assert( readDoc.Groups[g.Name] is PriorityGroup );
		Assertion.AssertEquals( plane3.Name, readDoc.Groups[g.Name][0].Name );
		Assertion.AssertEquals( g.Name, Saved( "teslaprioritygroups/prioritygroup/name" ).InnerText );
	}

	/// <summary>
	/// Names holding an apostrophe, as the user may type them for an object, a group, a target
	/// group and a variable, are saved and read back.
	/// </summary>
	public void TestNamesWithQuotesSaved()
	{
		GameObject o = doc.World.CreateObject( "O'Hare", App.GameSchema.GetObjectTypeByName("P40"), Vector3D.CreateVector3D(300.0f, 0.0f, 200.0f) );
		TraitHolderGroup g = doc.Groups.CreateNewGroup( "O'Hare's flight" );
		g.Add( o );
		TargetGroup tg = new TargetGroup();
		tg.Name = "Bob's targets";
		doc.TargetGroups.Add( tg );
		tg.Add( new TargetGroupEntry( g, 0 ) );
		doc.Variables.Add( new Variable( "Bob's score", "" ) );

		SaveAndReopen();

		Assertion.AssertEquals( o.Name, readDoc.Groups[g.Name][0].Name );
		Assertion.AssertNotNull( readDoc.World.GetObject( o.Name ) );
		Assertion.AssertEquals( g.Name, ((TargetGroupEntry)readDoc.TargetGroups[tg.Name][0]).Name );
		Assertion.AssertNotNull( readDoc.Variables["Bob's score"] );
	}

	/// <summary>
	/// The members are placed around the leader at the formation's offsets, in units of the
	/// largest member radius.
	/// </summary>
	public void TestMoveIntoFormation()
	{
		AIGroup g = doc.Groups.CreateNewAIGroup( "Vic" );
		g.Add( plane1 );
		g.Add( plane2 );
		g.Add( plane3 );
		g.Formation = "Vee";

		g.ArrangeIntoFormation();

		float r = plane1.Radius;
		Assertion.Assert( r > 0.0f );
		Near( 100.0f - 3 * r, plane2.Position.x );
		Near( 200.0f - 3 * r, plane2.Position.z );
		Near( 100.0f + 3 * r, plane3.Position.x );
		Near( 200.0f - 3 * r, plane3.Position.z );
		Near( 100.0f, plane1.Position.x );
	}

	/// <summary>
	/// An entry's priority, set as the Properties palette sets it, is saved and exported.
	/// </summary>
	public void TestTargetGroupEntryPrioritySaved()
	{
		TargetGroup tg = new TargetGroup();
		tg.Name = "Targets";
		doc.TargetGroups.Add( tg );
		TargetGroupEntry entry = new TargetGroupEntry( hangar, 0 );
		tg.Add( entry );
		entry.Priority = 40;

		SaveAndReopen();

		TargetGroupEntry r = (TargetGroupEntry)readDoc.TargetGroups["Targets"][0];
		Assertion.AssertEquals( 40, r.Priority );
		Assertion.Assert( readDoc.World.GetObject( hangar.Name ) == r.TraitHolder );
		Assertion.AssertEquals( "40", Saved( "teslatargetgroups/group/members/entry/priority" ).InnerText );
	}

	/// <summary>
	/// An airfield keeps its bound object, waypoints in order and teams, and is exported with
	/// the objects' ids.
	/// </summary>
	public void TestAirfieldSavedAndExported()
	{
		Airfield a = new Airfield();
		a.Name = "North";
		a.BoundObject = hangar;
		a.Waypoints.Add( nav2 );
		a.Waypoints.Add( nav1 );
		a.Team2 = true;
		doc.Airfields.Add( a );

		SaveAndReopen();

		Airfield r = readDoc.Airfields["North"];
		Assertion.AssertEquals( hangar.Name, r.BoundObject.Name );
		Assertion.AssertEquals( 2, r.Waypoints.Count );
		Assertion.AssertEquals( nav2.Name, ((ITraitHolder)((System.Collections.IList)r.Waypoints)[0]).Name );
		Assertion.Assert( r.Team2 && !r.Team1 );
		XmlNode hangarId = Saved( "idmap/entry[name='" + hangar.Name + "']/id" );
		XmlNode nav2Id = Saved( "idmap/entry[name='" + nav2.Name + "']/id" );
		Assertion.AssertEquals( hangarId.InnerText, Saved( "teslaairfields/airfield/boundobject" ).InnerText );
		Assertion.AssertEquals( nav2Id.InnerText, Saved( "teslaairfields/airfield/waypoints/waypoint" ).InnerText );
	}

	/// <summary>
	/// An object deleted from the world leaves every group, target group and airfield (the
	/// Airfields palette clears airfields of the document it shows).
	/// </summary>
	public void TestRemovedObjectLeavesGroups()
	{
		AirfieldsDlg dlg = new AirfieldsDlg();
		dlg.Document = doc;
		TraitHolderGroup g = doc.Groups.CreateNewGroup( "Flight" );
		g.Add( plane1 );
		g.Add( plane2 );
		TargetGroup tg = new TargetGroup();
		doc.TargetGroups.Add( tg );
		tg.Add( new TargetGroupEntry( hangar, 5 ) );
		Airfield a = new Airfield();
		a.Name = "South";
		a.BoundObject = hangar;
		a.Waypoints.Add( nav1 );
		doc.Airfields.Add( a );

		doc.World.RemoveObject( plane1, true );
		doc.World.RemoveObject( hangar, true );
		doc.World.RemoveObject( nav1, true );
		dlg.Document = null;

		Assertion.AssertEquals( 1, g.Count );
		Assertion.Assert( plane2 == g[0] );
		Assertion.AssertEquals( 0, tg.Count );
		Assertion.AssertNull( a.BoundObject );
		Assertion.AssertEquals( 0, a.Waypoints.Count );
	}

	/// <summary>
	/// New groups and target groups get names that no group, target group or object of the open
	/// document holds.
	/// </summary>
	public void TestUniqueGroupNames()
	{
		SLEDDoc active = MainForm.ActiveSLEDDoc;
		TraitHolderGroup g1 = active.Groups.CreateNewGroup( "Alpha" );
		TraitHolderGroup g2 = active.Groups.CreateNewGroup( "Alpha" );
		AIGroup g3 = active.Groups.CreateNewAIGroup( "Alpha" );
		try
		{
			Assertion.AssertEquals( "Alpha", g1.Name );
			Assertion.AssertEquals( "Alpha-1", g2.Name );
			Assertion.AssertEquals( "Alpha-2", g3.Name );
			Assertion.AssertEquals( "Alpha-3", active.GetUniqueName( "Alpha" ) );
		}
		finally
		{
			active.Groups.RemoveGroup( g1 );
			active.Groups.RemoveGroup( g2 );
			active.Groups.RemoveGroup( g3 );
		}
	}
}
}
