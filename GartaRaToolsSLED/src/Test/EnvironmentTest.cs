using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// Environment editing on an .evx opened as File > Open does, in a placement view of its own
/// that looks straight down, with the renderer stand-in. Each test writes a fresh environment file
/// and its images under SLED's home and removes them after.
/// </summary>
public class EnvironmentTest : EnvironmentFileTestCase
{
	public EnvironmentTest( String name ) : base( name, "EnvTest", "env" ) {}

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
		base.SetUp();
		Directory.CreateDirectory( m_sFolder + "/textures" );
	}

	/// <summary>
	/// Opens the file as the base does, with the view's camera looking straight down from 5000.
	/// </summary>
	protected override void Open()
	{
		base.Open();
		m_kView.TeslaViewPanelSLED.SLEDCamera.ViewType = GartaRa.Common.Controls.ViewPanel.ViewType.TopDown;
		m_kView.TeslaViewPanelSLED.SLEDCamera.Position = Vector3D.CreateVector3D( 0.0f, 5000.0f, 0.0f );
		m_kView.TeslaViewPanelSLED.SLEDCamera.Update();
		m_kView.TeslaViewPanelSLED.SLEDCamera.RefreshWorldToScreen();
	}

	/// <summary>
	/// Saves as File > Save does for an .evx and opens the file again.
	/// </summary>
	private void SaveAndReopen()
	{
		m_kDoc.Serialize( m_sFilename );
		Close();
		Open();
	}

	/// <summary>
	/// An image as a user picks it, in a folder named "textures".
	/// </summary>
	private string Image( string sName )
	{
		string sFile = m_sFolder + "/textures/" + sName + ".png";
		new Bitmap( 8, 8 ).Save( sFile, ImageFormat.Png );
		return sFile;
	}

	private static MouseEventArgs Mouse( MouseButtons b, int x, int y )
	{
		return new MouseEventArgs( b, 1, x, y, 0 );
	}

	private static void Near( Vector2D a, Vector2D b )
	{
		Assertion.Assert( a.ToString() + " / " + b.ToString(), ( a - b ).GetMagnitude() < 0.1f );
	}

	/// <summary>
	/// A template made as HabitatPallete.TemplateAdd_Click makes it, with a texture layer added
	/// as HabitatEditDialog's "Texture Layer" item adds it.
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

		HabitatTexture kLayer = new HabitatTexture();
		kLayer.Filename = Image( "grass" );
		kLayer.Size = new Vector2D( 100, 100 );
		kHabitat.AddLayer( kLayer );
		return kTemplate;
	}

	/// <summary>
	/// A mask as the Texture Masks tab keeps it: a name and an image file.
	/// </summary>
	private HabitatTextureMask Mask()
	{
		HabitatTextureMask kMask = new HabitatTextureMask();
		kMask.Name = "Blob";
		kMask.Filename = Image( "blob" );
		return kMask;
	}

	/// <summary>
	/// Makes a layer by dragging in "Hab" mode from (100, 80) to (160, 120).
	/// </summary>
	private HabitatLayerEditor DragSizedLayer()
	{
		SizedHabitatMode kMode = new SizedHabitatMode();
		kMode.Template = AddTemplate( "Grass" );
		kMode.Mask = Mask();
		Panel.PushMode( kMode );
		kMode.HandleMouseDown( Mouse( MouseButtons.Left, 100, 80 ) );
		kMode.HandleMouseMove( Mouse( MouseButtons.Left, 160, 120 ), new Point( 60, 40 ) );
		kMode.HandleMouseUp( Mouse( MouseButtons.Left, 160, 120 ) );
		Panel.PopMode();
		return Terrain.SelectedLayer;
	}

	public void TestTemplateWithLayers()
	{
		HabitatTemplate kTemplate = AddTemplate( "Grass" );
		HabitatTexture kSecond = new HabitatTexture();
		kSecond.Filename = Image( "dirt" );
		((HabitatGroup)kTemplate.Template).AddLayer( kSecond );

		HabitatGroup kGroup = (HabitatGroup)kTemplate.Template;
		Assertion.AssertEquals( kTemplate, Terrain.GetTemplateByName( "Grass" ) );
		Assertion.AssertEquals( 2, kGroup.TextureCount );
		Assertion.AssertEquals( "grass", kGroup.GetLayer( 0 ).TextureName );
		Assertion.AssertEquals( "dirt", kGroup.GetLayer( 1 ).TextureName );
		Assertion.AssertNotNull( kGroup.GetLayer( 1 ).Texture );
	}

	/// <summary>
	/// A template texture's edits, Clamp Mode set as the Properties palette sets it among them,
	/// reach the layer cloned from it; a flip layer's frames stop reaching a clone that was taken
	/// off the terrain.
	/// </summary>
	public void TestTemplateEditsReachClones()
	{
		HabitatTemplate kTemplate = AddTemplate( "Grass" );
		HabitatGroup kGroup = (HabitatGroup)kTemplate.Template;
		HabitatFlipRasterTexture kFlip = new HabitatFlipRasterTexture();
		kGroup.AddLayer( kFlip );
		HabitatGroup kClone = (HabitatGroup)kTemplate.Clone();
		Terrain.AddLayer( kClone );

		kGroup.GetLayer( 0 ).DisplayClampMode = ClampModes.MIRROR;
		Assertion.AssertEquals( (int)ClampModes.MIRROR, kClone.GetLayer( 0 ).ClampMode );

		HabitatFlipRasterTexture kFlipClone = (HabitatFlipRasterTexture)kClone.GetLayer( 1 );
		Terrain.RemoveLayer( kClone );
		HabitatFlipRasterTexture.Frame kFrame = new HabitatFlipRasterTexture.Frame();
		kFrame.Filename = Image( "frame" );
		kFrame.CreateRemote();
		kFlip.AddFrame( kFrame );
		Assertion.AssertEquals( 1, kFlip.FrameContainer.Count );
		Assertion.AssertEquals( 0, kFlipClone.FrameContainer.Count );
	}

	public void TestSizedLayerByDrag()
	{
		HabitatLayerEditor kLayer = DragSizedLayer();
		Assertion.Assert( Terrain.HabitatLayers.Contains( kLayer.Layer ) );
		Assertion.Assert( kLayer.Layer.Mask is HabitatTextureMask );
		Assertion.AssertEquals( "blob", ((HabitatTextureMask)kLayer.Layer.Mask).TextureName );
		Near( ( Ground( 160, 120 ) - Ground( 100, 80 ) ).Abs(), kLayer.Size );
		Near( ( Ground( 160, 120 ) + Ground( 100, 80 ) ) * 0.5f, kLayer.Center );
	}

	/// <summary>
	/// The edit mode hovers the layer as a user's mouse would, then drags its middle and its right
	/// edge (right on screen is the world's -x, as in the renderer).
	/// </summary>
	public void TestEditModeMovesAndResizes()
	{
		HabitatLayerEditor kLayer = DragSizedLayer();
		HabitatEditMode kMode = new HabitatEditMode();
		Panel.PushMode( kMode );
		Graphics g = Panel.CreateGraphics();
		kMode.HandlePaint( new PaintEventArgs( g, Panel.ClientRectangle ) );

		Vector2D kSize = kLayer.Size;
		Vector2D kCenter = kLayer.Center;
		Cursor.Position = Panel.PointToScreen( new Point( 130, 100 ) );
		kMode.HandleMouseMove( Mouse( MouseButtons.None, 130, 100 ), new Point( 1, 0 ) );
		Assertion.Assert( kMode.HandleMouseDown( Mouse( MouseButtons.Left, 130, 100 ) ) );
		kMode.HandleMouseMove( Mouse( MouseButtons.Left, 150, 110 ), new Point( 20, 10 ) );
		Near( kCenter + Ground( 150, 110 ) - Ground( 130, 100 ), kLayer.Center );
		Near( kSize, kLayer.Size );

		kMode.HandlePaint( new PaintEventArgs( g, Panel.ClientRectangle ) );
		Cursor.Position = Panel.PointToScreen( new Point( 180, 110 ) );
		kMode.HandleMouseMove( Mouse( MouseButtons.None, 180, 110 ), new Point( 1, 0 ) );
		Assertion.Assert( kMode.HandleMouseDown( Mouse( MouseButtons.Left, 180, 110 ) ) );
		kMode.HandleMouseMove( Mouse( MouseButtons.Left, 200, 110 ), new Point( 20, 0 ) );
		Panel.PopMode();
		g.Dispose();
		Assertion.AssertEquals( Math.Round( kSize.x + Ground( 180, 110 ).x - Ground( 200, 110 ).x, 1 ), Math.Round( kLayer.Size.x, 1 ) );
		Assertion.AssertEquals( Math.Round( kSize.y, 1 ), Math.Round( kLayer.Size.y, 1 ) );
	}

	public void TestRoadStartsWhereDragStarts()
	{
		RoadTemplate kTemplate = new RoadTemplate();
		kTemplate.Name = "Dirt road";
		kTemplate.TextureName = Image( "dirt" );
		RoadEditMode kMode = new RoadEditMode();
		kMode.Template = kTemplate;
		Panel.PushMode( kMode );
		kMode.HandleMouseDown( Mouse( MouseButtons.Left, 100, 80 ) );
		kMode.HandleMouseMove( Mouse( MouseButtons.Left, 160, 120 ), new Point( 60, 40 ) );
		Road kRoad = (Road)new ArrayList( m_kDoc.World.RoadManager.Roads )[0];
		Assertion.Assert( "a road drawn in road mode can be edited", kRoad.EditMode );
		Panel.PopMode();

		RoadCurve kCurve = ((RoadSegment)kRoad.Segments[0]).Curve;
		Assertion.AssertEquals( "dirt", kRoad.TextureName );
		Near( Ground( 100, 80 ), kCurve.Start );
		Near( Ground( 160, 120 ), kCurve.End );

		// The end pointer's drag sends the curve, as each move of it does.
		kCurve.Update();
		SaveAndReopen();
		kRoad = (Road)new ArrayList( m_kDoc.World.RoadManager.Roads )[0];
		Assertion.AssertEquals( 1, kRoad.Curves.Count );
		Near( Ground( 100, 80 ), ((RoadCurve)kRoad.Curves[0]).Start );
	}

	/// <summary>
	/// A binary mask layer made as the Bin Masks tab's "Add Layer" makes it; "Brush" mode then
	/// shows the brush as a preview layer of the same template.
	/// </summary>
	public void TestBinaryMaskLayerPainted()
	{
		HabitatTemplate kTemplate = AddTemplate( "Grass" );
		HabitatBinaryMask kMask = new HabitatBinaryMask();
		kMask.MaskID = HabitatBinaryMask.NextFreeMaskID;
		kMask.CreateRemote();
		HabitatLayer kLayer = kTemplate.Clone();
		kLayer.Mask = kMask;
		kLayer.Layer = kMask.MaskID;
		Terrain.AddLayer( kLayer );

		HabitatBrush kBrush = new HabitatBrush();
		kBrush.ImagePath = Image( "brush" );
		kBrush.WorldSizeX = kBrush.WorldSizeZ = 100;
		kBrush.CreateRemote();
		PaintHabitatMode kMode = new PaintHabitatMode();
		kMode.BinaryMaskLayer = kMask.MaskID;
		kMode.Template = kLayer.TemplateObject;
		kMode.Brush = kBrush;
		Panel.PushMode( kMode );
		Assertion.Assert( kMode.HandleMouseDown( Mouse( MouseButtons.Left, 100, 80 ) ) );
		kMode.HandleMouseMove( Mouse( MouseButtons.None, 120, 90 ), new Point( 20, 10 ) );
		int iPreview = Terrain.HabitatLayers.Count;
		kMode.DestroyDummyLayer();
		Panel.PopMode();
		kMask.MaskID = -1;

		Assertion.AssertEquals( kTemplate, kLayer.TemplateObject );
		Assertion.AssertEquals( 2, iPreview );
		Assertion.AssertEquals( 1, Terrain.HabitatLayers.Count );
	}

	/// <summary>
	/// The Layer Manager's terrain menu adds the water plane, river and shore effect; the river
	/// mode's right click adds an anchor. They come back from the terrain file the save wrote.
	/// </summary>
	public void TestWaterRiverShoreSaved()
	{
		TerrainWaterPlane kPlane = new TerrainWaterPlane();
		kPlane.CreateRemote();
		kPlane.QueryRemote();
		Terrain.AddWaterPlane( kPlane );
		TerrainRiverMesh kRiver = new TerrainRiverMesh();
		kRiver.CreateRemote();
		kRiver.QueryRemote();
		Terrain.AddRiverMesh( kRiver );
		TerrainShoreEffect kShore = new TerrainShoreEffect();
		kShore.CreateRemote();
		kShore.QueryRemote();
		Terrain.AddShoreEffect( kShore );

		RiverMeshEditMode kMode = new RiverMeshEditMode();
		Panel.PushMode( kMode );
		kMode.River = kRiver;
		kMode.HandleMouseUp( Mouse( MouseButtons.Right, 100, 80 ) );
		Panel.PopMode();
		Near( Ground( 100, 80 ), ((CurveAnchor)kRiver.AnchorCollection[0]).Location );

		SaveAndReopen();
		Assertion.AssertEquals( 1, Terrain.WaterPlanes.Count );
		Assertion.AssertEquals( 1, Terrain.ShoreEffects.Count );
		Assertion.AssertEquals( 1, Terrain.RiverMeshes.Count );
		Assertion.AssertEquals( 1, ((TerrainRiverMesh)Terrain.RiverMeshes[0]).AnchorCollection.Count );
	}

	/// <summary>
	/// Choosing another river in the Layer Manager while an anchor of the first is selected: the
	/// grid keeps the river chosen, and a right click appends the new anchor to it.
	/// </summary>
	public void TestRiverSwitchDropsAnchorSelection()
	{
		TerrainRiverMesh kFirst = new TerrainRiverMesh();
		kFirst.CreateRemote();
		kFirst.QueryRemote();
		Terrain.AddRiverMesh( kFirst );
		TerrainRiverMesh kSecond = new TerrainRiverMesh();
		kSecond.CreateRemote();
		kSecond.QueryRemote();
		Terrain.AddRiverMesh( kSecond );

		RiverMeshEditMode kMode = new RiverMeshEditMode();
		Panel.PushMode( kMode );
		kMode.River = kSecond;
		kMode.HandleMouseUp( Mouse( MouseButtons.Right, 100, 80 ) );
		kMode.River = kFirst;
		kMode.HandleMouseUp( Mouse( MouseButtons.Right, 120, 80 ) );
		// As HabitatLayerManager does when the river's node is clicked.
		MainForm.SetEditObject( kSecond );
		kMode.River = kSecond;
		Assertion.AssertEquals( "edited river", kSecond, MainForm.GetEditObject() );
		kMode.HandleMouseUp( Mouse( MouseButtons.Right, 140, 80 ) );
		kMode.River = null;
		Panel.PopMode();
		Near( Ground( 140, 80 ), ((CurveAnchor)kSecond.AnchorCollection[1]).Location );
	}

	public void TestShadowGenerated()
	{
		GameObject kObject = m_kDoc.World.CreateObject( "P40", App.GameSchema.GetObjectTypeByName( "P40" ), new Vector3D( 0.0f, 0.0f, 0.0f ) );
		Terrain.AddShadow( new ArrayList( new object[] { kObject } ), 256, 128 );
		HabitatShadow kShadow = (HabitatShadow)Terrain.HabitatLayers[0];
		Assertion.AssertEquals( "TerrainShadows/env_shadow_0", kShadow.TextureName );
		Assertion.Assert( Terrain.HasShadow( kObject ) );
		Terrain.RemoveShadow( kObject );
		Assertion.Assert( !Terrain.HasShadow( kObject ) );
		Assertion.AssertEquals( 0, Terrain.HabitatLayers.Count );
	}

	/// <summary>
	/// Values set as the Terrain Lighting palette and the terrain effects dialog set them.
	/// </summary>
	public void TestLightingSavedAndReadBack()
	{
		Terrain.SunIntensity = 1.5f;
		Terrain.SunColor = Color.FromArgb( 255, 255, 0 );
		Terrain.SkyColor = Color.FromArgb( 0, 0, 255 );
		Terrain.SunAngularSize = 2.0f;
		m_kDoc.World.CloudLayerEnd = 2000.0f;
		m_kDoc.World.CloudLayerStart = 700.0f;
		m_kDoc.World.CloudThickness = 0.5f;
		Terrain.GroundExpLargeEffect = "GroundEXPlrg";

		SaveAndReopen();
		Assertion.AssertEquals( 1.5f, Terrain.SunIntensity );
		Assertion.AssertEquals( 0xffff00, ((Color)Terrain.SunColor).ToArgb() & 0xffffff );
		Assertion.AssertEquals( 0x0000ff, ((Color)Terrain.SkyColor).ToArgb() & 0xffffff );
		Assertion.AssertEquals( 2.0f, Terrain.SunAngularSize );
		Assertion.AssertEquals( 700.0f, m_kDoc.World.CloudLayerStart );
		Assertion.AssertEquals( 2000.0f, m_kDoc.World.CloudLayerEnd );
		Assertion.AssertEquals( 0.5f, m_kDoc.World.CloudThickness );
		Assertion.AssertEquals( "GroundEXPlrg", Terrain.GroundExpLargeEffect );
	}

	/// <summary>
	/// The Layer Manager's Move Up and Move Down move a layer one place, with tied numbers (as
	/// Add Global Texture leaves them) and with consecutive ones, and the terrain is saved so.
	/// </summary>
	public void TestLayerOrderAfterMoveUpAndDown()
	{
		foreach ( string sName in new string[] { "Grass", "Sand", "Rock" } )
		{
			Terrain.AddLayer( AddTemplate( sName ).Clone() );
		}

		HabitatLayerManager kManager = (HabitatLayerManager)Palette( "Habitat Layer Manager" );
		TreeView kTree = (TreeView)TestHelpers.Field( kManager, "HabitatTree" );
		SLEDDoc kShown = kManager.Document;
		try
		{
			kManager.Document = m_kDoc;
			kTree.SelectedNode = kTree.Nodes[0].Nodes[0];
			TestHelpers.Call( kManager, "MoveDown_Click", null, EventArgs.Empty );
			Assertion.AssertEquals( "Sand Grass Rock", Order( kTree ) );
			Assertion.AssertEquals( kTree.SelectedNode, kTree.Nodes[0].Nodes[1] );

			kTree.SelectedNode = kTree.Nodes[0].Nodes[2];
			TestHelpers.Call( kManager, "MoveUp_Click", null, EventArgs.Empty );
			Assertion.AssertEquals( "Sand Rock Grass", Order( kTree ) );

			SaveAndReopen();
			kManager.Document = m_kDoc;
			Assertion.AssertEquals( "Sand Rock Grass", Order( kTree ) );
			kTree.SelectedNode = kTree.Nodes[0].Nodes[0];
			TestHelpers.Call( kManager, "MoveDown_Click", null, EventArgs.Empty );
			Assertion.AssertEquals( "Rock Sand Grass", Order( kTree ) );
		}
		finally
		{
			kManager.Document = kShown;
		}
	}

	/// <summary>
	/// The names of the terrain's layers as the Layer Manager lists them.
	/// </summary>
	private static string Order( TreeView kTree )
	{
		string s = string.Empty;
		foreach ( TreeNode n in kTree.Nodes[0].Nodes )
		{
			s += ( s.Length > 0 ? " " : "" ) + n.Text.Substring( n.Text.IndexOf( ']' ) + 2 );
		}
		return s;
	}

	public void TestCloudLayerRangeChecks()
	{
		GameWorld kWorld = m_kDoc.World;
		Assertion.AssertEquals( 500.0f, kWorld.CloudLayerStart );
		Assertion.AssertEquals( 1500.0f, kWorld.CloudLayerEnd );
		kWorld.CloudLayerStart = 1500.0f;
		kWorld.CloudLayerEnd = 400.0f;
		kWorld.CloudLayerStart = 0.0f;
		kWorld.CloudThickness = 1.5f;
		Assertion.AssertEquals( 500.0f, kWorld.CloudLayerStart );
		Assertion.AssertEquals( 1500.0f, kWorld.CloudLayerEnd );
		Assertion.AssertEquals( 0.25f, kWorld.CloudThickness );
	}

	/// <summary>
	/// A read-only .evx keeps its text; the terrain is still saved. Saved as a new .evx, the
	/// environment is written there and opens again.
	/// </summary>
	public void TestReadOnlyEvxNotWritten()
	{
		string sBefore = File.ReadAllText( m_sFilename );
		File.SetAttributes( m_sFilename, FileAttributes.ReadOnly );
		Terrain.SunIntensity = 1.5f;
		m_kDoc.Serialize( m_sFilename );
		Assertion.AssertEquals( sBefore, File.ReadAllText( m_sFilename ) );
		Assertion.Assert( File.Exists( m_sFolder + "/env.ter" ) );

		File.SetAttributes( m_sFilename, FileAttributes.Normal );
		m_kDoc.World.SeaLevel = 12.0f;
		m_sFilename = Path.Combine( m_sFolder, "copy.evx" );
		m_kDoc.Filename = m_sFilename;
		SaveAndReopen();
		Assertion.AssertEquals( 12.0f, m_kDoc.World.SeaLevel );
		Assertion.AssertEquals( "EnvTest/env.ter", m_kDoc.World.TerrainPath );
	}
}
}
