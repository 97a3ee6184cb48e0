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

	public void TestTemplateWithLayers()
	{
		HabitatTemplate kTemplate = AddTemplate( "Grass" );
		Assertion.AssertEquals( "Grass", kTemplate.Name );
		Assertion.AssertEquals( kTemplate, Terrain.GetTemplateByName( "Grass" ) );
	}
}
}
