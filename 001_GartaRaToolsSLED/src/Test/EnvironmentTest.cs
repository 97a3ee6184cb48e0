using System;
using System.IO;
using System.Windows.Forms;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// Environment editing on an .evx opened in a placement view of its own, with the renderer
/// stand-in: each test writes a fresh environment file under SLED's home and removes it after.
/// </summary>
public class EnvironmentTest : TestCase
{
	private string m_sFolder;
	private string m_sFilename;
	private SLEDDoc m_kDoc;
	private PlacementView m_kView;

	public EnvironmentTest( String name ) : base( name ) {}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(EnvironmentTest) );
			return suite;
		}
	}

	protected override void SetUp()
	{
		m_sFolder = App.TeslaDir + "EnvTest";
		Directory.CreateDirectory( m_sFolder );
		m_sFilename = Path.Combine( m_sFolder, "env.evx" );
		File.WriteAllText( m_sFilename, "<Environment><Terrain>EnvTest/env.ter</Terrain><Sun><R>1</R><G>1</G><B>1</B></Sun><OceanHeight>0</OceanHeight></Environment>" );
		m_kDoc = Open();
	}

	protected override void TearDown()
	{
		Close();
		Directory.Delete( m_sFolder, true );
	}

	/// <summary>
	/// Opens the file as MainForm.LoadDocument does, in a placement view that is not shown.
	/// </summary>
	private SLEDDoc Open()
	{
		SLEDDoc kDoc = new SLEDDoc();
		kDoc.Filename = m_sFilename;
		kDoc.World.EnvironmentFilename = m_sFilename;
		m_kView = new PlacementView( MainForm.theForm );
		m_kView.Document = kDoc;
		return kDoc;
	}

	private void Close()
	{
		m_kDoc.World.Cleanup();
		m_kView.Dispose();
	}

	private Terrain Terrain
	{
		get { return m_kDoc.World.Terrain; }
	}

	/// <summary>
	/// A template made as HabitatPallete.TemplateAdd_Click makes it.
	/// </summary>
	private HabitatTemplate AddTemplate( string sName )
	{
		HabitatGroup kHabitat = new HabitatGroup();
		kHabitat.Name = sName;
		kHabitat.CreateRemote();
		kHabitat.QueryRemote();
		HabitatTemplate kTemplate = new HabitatTemplate();
		kTemplate.Name = sName;
		kTemplate.Template = kHabitat;
		kTemplate.CreateRemote();
		kTemplate.QueryRemote();
		Terrain.AddTemplate( kTemplate );
		return kTemplate;
	}

	private MouseEventArgs Left( int x, int y )
	{
		return new MouseEventArgs( MouseButtons.Left, 1, x, y, 0 );
	}

	private Vector2D Ground( int x, int y )
	{
		Vector3D v;
		Assertion.Assert( m_kView.TeslaViewPanelSLED.SLEDCamera.GetGroundPoint( x, y, out v ) );
		return new Vector2D( v.x, v.z );
	}

	public void TestRoadStartsWhereDragStarts()
	{
		TeslaViewPanelSLED kPanel = m_kView.TeslaViewPanelSLED;
		RoadEditMode kMode = new RoadEditMode();
		kPanel.PushMode( kMode );
		kMode.HandleMouseDown( Left( 100, 80 ) );
		kMode.HandleMouseMove( Left( 160, 120 ), new System.Drawing.Point( 60, 40 ) );
		kPanel.PopMode();
		Road kRoad = (Road)new System.Collections.ArrayList( m_kDoc.World.RoadManager.Roads )[0];
		RoadCurve kCurve = ((RoadSegment)kRoad.Segments[0]).Curve;
		Assertion.AssertEquals( Ground( 100, 80 ), kCurve.Start );
		Assertion.AssertEquals( Ground( 160, 120 ), kCurve.End );
	}

	public void TestTemplateWithLayers()
	{
		HabitatTemplate kTemplate = AddTemplate( "Grass" );
		Assertion.AssertEquals( "Grass", kTemplate.Name );
		Assertion.AssertEquals( kTemplate, Terrain.GetTemplateByName( "Grass" ) );
	}
}
}
