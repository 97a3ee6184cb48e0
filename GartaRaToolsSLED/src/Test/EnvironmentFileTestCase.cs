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
/// The setup that EnvironmentTest and VegetationTest share: each test writes a fresh .evx into a
/// folder of its own under SLED's home, opens it as File > Open does in a placement view of its own
/// that is not shown, and closes it and removes the folder after.
/// </summary>
public abstract class EnvironmentFileTestCase : TestCase
{
	protected string m_sFolder;
	protected string m_sFilename;
	protected SLEDDoc m_kDoc;
	protected PlacementView m_kView;
	private string m_sFolderName;
	private string m_sFileName;

	/// <summary>
	/// The environment is written as sFileName.evx into the folder sFolderName under SLED's home,
	/// with its terrain in sFileName.ter beside it.
	/// </summary>
	protected EnvironmentFileTestCase( String name, string sFolderName, string sFileName ) : base( name )
	{
		m_sFolderName = sFolderName;
		m_sFileName = sFileName;
	}

	protected override void SetUp()
	{
		m_sFolder = App.TeslaDir + m_sFolderName;
		Directory.CreateDirectory( m_sFolder );
		m_sFilename = Path.Combine( m_sFolder, m_sFileName + ".evx" );
		File.WriteAllText( m_sFilename, "<Environment><Terrain>" + m_sFolderName + "/" + m_sFileName + ".ter</Terrain><Sun><R>1</R><G>1</G><B>1</B></Sun><OceanHeight>0</OceanHeight></Environment>" );
		Open();
	}

	protected override void TearDown()
	{
		Close();
		File.SetAttributes( m_sFilename, FileAttributes.Normal );
		Directory.Delete( m_sFolder, true );
	}

	/// <summary>
	/// Opens the file as MainForm.LoadDocument does, in a placement view that is not shown.
	/// </summary>
	protected virtual void Open()
	{
		m_kDoc = new SLEDDoc();
		m_kDoc.Filename = m_sFilename;
		m_kDoc.World.EnvironmentFilename = m_sFilename;
		m_kView = new PlacementView( MainForm.theForm );
		m_kView.Document = m_kDoc;
	}

	protected void Close()
	{
		m_kDoc.World.Cleanup();
		m_kView.Dispose();
	}

	protected TeslaViewPanelSLED Panel
	{
		get { return m_kView.TeslaViewPanelSLED; }
	}

	protected Terrain Terrain
	{
		get { return m_kDoc.World.Terrain; }
	}

	/// <summary>
	/// A palette as MainForm.OnLoad docked it under its title.
	/// </summary>
	protected static Control Palette( string sTitle )
	{
		TabPage kPage = (TabPage)TestHelpers.Field( TestHelpers.Palette( sTitle ), "m_page" );
		return kPage.Controls[0];
	}

	/// <summary>
	/// The ground point under the pixel, as x and z.
	/// </summary>
	protected Vector2D Ground( int x, int y )
	{
		Vector3D v;
		Assertion.Assert( Panel.SLEDCamera.GetGroundPoint( x, y, out v ) );
		return new Vector2D( v.x, v.z );
	}
}
}
