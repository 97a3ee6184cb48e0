using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// Vegetation, the PLANT assembler and terrain height editing on an .evx opened in a placement
/// view of its own, with the renderer stand-in, which keeps the trees and height brush strokes
/// that it is sent and saves them with the terrain. Each test writes a fresh environment under
/// SLED's home and removes it after.
/// </summary>
public class VegetationTest : EnvironmentFileTestCase
{
	public VegetationTest( String name ) : base( name, "VegTest", "veg" ) {}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(VegetationTest) );
			return suite;
		}
	}

	private MouseEventArgs Left( int x, int y )
	{
		return new MouseEventArgs( MouseButtons.Left, 1, x, y, 0 );
	}

	/// <summary>
	/// The ground's height under the pixel, as the world reports it.
	/// </summary>
	private float Height( int x, int y )
	{
		Vector2D g = Ground( x, y );
		Vector3D v = Vector3D.CreateVector3D( g.x, 0.0f, g.y );
		m_kDoc.World.GetGroundHeight( ref v );
		return v.y;
	}

	/// <summary>
	/// A layer with the shipped plant as its game and editor PLANT, made as VegetationEditDialog's
	/// PLANT buttons load it and VegetationLayerManager's Add stores it.
	/// </summary>
	private HabitatVegetationLayer AddLayer( string sName )
	{
		PLANTFile kFile = (PLANTFile)TeslaClientSLED.SLEDInstance.LoadTerrainFile( VegetationEditDialog.PLANTDir + "oak.plant", false );
		PLANTPlant kPlant = kFile.ExtractPlant();
		kPlant.Fixup( kFile );
		HabitatVegetationLayer kLayer = new HabitatVegetationLayer();
		kLayer.Plant = kPlant;
		kLayer.EditorPlant = kPlant;
		kLayer.Name = sName;
		kLayer.CreateRemote();
		Terrain.VegetationLayers.Add( kLayer );
		return kLayer;
	}

	/// <summary>
	/// A brush whose image is a small picture in the test folder, set up as the brush edit dialog
	/// leaves it and created as the Brushes palette creates it.
	/// </summary>
	private HabitatBrush Brush( HabitatBrush kBrush, float fSize )
	{
		kBrush.ImagePath = BrushImage( "brush", Color.Empty );
		kBrush.WorldSizeX = fSize;
		kBrush.WorldSizeZ = fSize;
		kBrush.CreateRemote();
		return kBrush;
	}

	/// <summary>
	/// Saves the environment as SLEDDoc saves an .evx, and counts the trees that the renderer
	/// wrote with the terrain.
	/// </summary>
	private int SavedTrees()
	{
		m_kDoc.World.SerializeEnvironmentFile( m_sFilename );
		XmlDocument kTerrain = new XmlDocument();
		kTerrain.Load( Path.Combine( m_sFolder, "veg.ter" ) );
		return kTerrain.GetElementsByTagName( "Tree" ).Count;
	}

	/// <summary>
	/// The layer is renamed in VegetationEditDialog before it is saved.
	/// </summary>
	public void TestLayerSavedWithItsPlants()
	{
		VegetationEditDialog kDialog = new VegetationEditDialog( AddLayer( "Elms" ) );
		((TextBox)TestHelpers.Field( kDialog, "LayerNameTB" )).Text = "Oaks";
		TestHelpers.Call( kDialog, "ButtonOk_Click", null, EventArgs.Empty );
		m_kDoc.World.SerializeEnvironmentFile( m_sFilename );
		Close();
		Open();
		Assertion.AssertEquals( 1, Terrain.VegetationLayers.Count );
		HabitatVegetationLayer kLayer = (HabitatVegetationLayer)Terrain.VegetationLayers[0];
		Assertion.AssertEquals( "Oaks", kLayer.Name );
		Assertion.AssertEquals( "oak.plant", kLayer.Plant.Name );
		Assertion.AssertEquals( "oak.plant", kLayer.EditorPlant.Name );
	}

	/// <summary>
	/// The Brushes palette hands its vegetation layer, brush and spacing to the toolbox's "Tree"
	/// mode. A click places a tree; a drag places one each time the ground point has moved further
	/// than the spacing from the last tree, here every second step.
	/// </summary>
	public void TestTreesPlacedByClickAndDrag()
	{
		EnvironmentToolbox kToolbox = EnvironmentToolbox.Instance;
		kToolbox.ActiveVegetationLayer = AddLayer( "Oaks" );
		kToolbox.SelectedVegetationBrush = (TerrainVegetationBrush)Brush( new TerrainVegetationBrush(), 50.0f );
		kToolbox.VegetationDensity = ( Ground( 110, 200 ) - Ground( 100, 200 ) ).GetMagnitude() * 1.5f;
		TreePlaceSingleMode kMode = (TreePlaceSingleMode)TestHelpers.Field( kToolbox, "m_kTreePlaceSingleMode" );
		Panel.PushMode( kMode );
		Assertion.Assert( kMode.HandleMouseDown( Left( 100, 80 ) ) );
		kMode.HandleMouseDown( Left( 100, 200 ) );
		for ( int x = 110; x <= 200; x += 10 )
		{
			Assertion.Assert( kMode.HandleMouseMove( Left( x, 200 ), new Point( 10, 0 ) ) );
		}
		Assertion.AssertEquals( 7, SavedTrees() );
		Panel.PopMode();
		kToolbox.ActiveVegetationLayer = null;
		kToolbox.SelectedVegetationBrush = null;
	}

	/// <summary>
	/// Five trees; "Axe" takes the one under its brush, "AxeRect" the two inside the dragged
	/// rectangle.
	/// </summary>
	public void TestTreesRemovedByBrushAndRectangle()
	{
		HabitatVegetationLayer kLayer = AddLayer( "Oaks" );
		TerrainVegetationBrush kBrush = (TerrainVegetationBrush)Brush( new TerrainVegetationBrush(), ( Ground( 150, 100 ) - Ground( 100, 100 ) ).GetMagnitude() );
		TreePlaceSingleMode kPlace = new TreePlaceSingleMode();
		Panel.PushMode( kPlace );
		kPlace.VegetationLayer = kLayer;
		foreach ( Point p in new Point[] { new Point( 100, 100 ), new Point( 200, 100 ), new Point( 300, 100 ), new Point( 100, 250 ), new Point( 300, 250 ) } )
		{
			kPlace.HandleMouseDown( Left( p.X, p.Y ) );
		}
		Panel.PopMode();

		TreeRemoveBrushMode kAxe = new TreeRemoveBrushMode();
		Panel.PushMode( kAxe );
		kAxe.VegetationLayer = kLayer;
		kAxe.Brush = kBrush;
		kAxe.HandleMouseDown( Left( 200, 100 ) );
		Panel.PopMode();
		Assertion.AssertEquals( 4, SavedTrees() );

		TreeRemoveMode kRect = new TreeRemoveMode();
		Panel.PushMode( kRect );
		Assertion.Assert( kRect.HandleMouseDown( Left( 80, 230 ) ) );
		Assertion.Assert( kRect.HandleMouseMove( Left( 320, 270 ), new Point( 240, 40 ) ) );
		Assertion.Assert( kRect.HandleMouseUp( Left( 320, 270 ) ) );
		Panel.PopMode();
		Assertion.AssertEquals( 2, SavedTrees() );
	}

	/// <summary>
	/// A plant built as the assembler's menus build it, saved and opened again: the same
	/// components, and the same graph pointing at them.
	/// </summary>
	public void TestPlantSavedAndReopened()
	{
		PLANTPlant kPlant = new PLANTPlant();
		PLANTBranch kBranch = new PLANTBranch();
		kBranch.CreateInitialData();
		kPlant.AddComponent( kBranch );
		PLANTLeaf kLeaf = new PLANTLeaf();
		kLeaf.CreateInitialData();
		kPlant.AddComponent( kLeaf );
		PLANTFoliage kFoliage = new PLANTFoliage();
		kPlant.AddComponent( kFoliage );

		PLANTNodeComponent kTrunk = new PLANTNodeComponent();
		kTrunk.Component = kBranch;
		kPlant.Root.AddComponent( kTrunk );
		kTrunk.AddNode( new PLANTBranchNode() );
		PLANTNodeComponent kLeaves = new PLANTNodeComponent();
		kLeaves.Component = kLeaf;
		((PLANTNode)kTrunk.Nodes[0]).AddComponent( kLeaves );
		PLANTNodeComponent kCrown = new PLANTNodeComponent();
		kCrown.Component = kFoliage;
		kPlant.Root.AddComponent( kCrown );

		string sFile = Path.Combine( m_sFolder, "tree.plant" );
		TeslaClient.Instance.SavePlantFile( kPlant, sFile );
		PLANTFile kFile = (PLANTFile)TeslaClient.Instance.LoadTerrainFile( sFile );
		PLANTPlant kCopy = kFile.ExtractPlant();
		kCopy.Fixup( kFile );

		Assertion.AssertEquals( 3, kCopy.Components.Count );
		Assertion.AssertEquals( 1, ((PLANTBranchLOD)((PLANTBranch)kCopy.GetComponent( kBranch.Name )).LODS[0]).Samples.Count );
		PLANTNodeComponent kCopyTrunk = (PLANTNodeComponent)kCopy.Root.Components[0];
		Assertion.AssertEquals( kCopy.GetComponent( kBranch.Name ), kCopyTrunk.Component );
		PLANTBranchNode kCopyNode = (PLANTBranchNode)kCopyTrunk.Nodes[0];
		Assertion.AssertEquals( kCopyTrunk.Component, kCopyNode.ParentComponent );
		Assertion.AssertEquals( kCopy.GetComponent( kLeaf.Name ), ((PLANTNodeComponent)kCopyNode.Components[0]).Component );
		Assertion.AssertEquals( kCopy.GetComponent( kFoliage.Name ), ((PLANTNodeComponent)kCopy.Root.Components[1]).Component );
	}

	/// <summary>
	/// The assembler opens the shipped plant with its components and graph, its branch editor
	/// opens on a branch read from the file, and Save As names the plant after the file,
	/// whichever separator the path uses.
	/// </summary>
	public void TestAssemblerOpensAndSavesPlant()
	{
		PLANTAssemblerDialog kDialog = new PLANTAssemblerDialog( VegetationEditDialog.PLANTDir + "oak.plant" );
		kDialog.Show();
		Assertion.AssertEquals( 4, kDialog.EditingPlant.Components.Count );
		Assertion.AssertEquals( 3, kDialog.EditingPlant.Root.Components.Count );
		PLANTBranchEditorDialog kBranchEditor = new PLANTBranchEditorDialog( (PLANTBranch)kDialog.EditingPlant.GetComponent( "oak" ) );
		kBranchEditor.Show();
		kBranchEditor.Close();
		TestHelpers.Call( kDialog, "SaveFile", Path.Combine( m_sFolder, "copy.plant" ) );
		Assertion.AssertEquals( "copy.plant", kDialog.EditingPlant.Name );
		Assertion.Assert( File.Exists( Path.Combine( m_sFolder, "copy.plant" ) ) );
		kDialog.Close();
	}

	/// <summary>
	/// The "Terrain" mode stamps the height brush at the ground point under a left click, and
	/// only there; a right click is left to the other modes.
	/// </summary>
	public void TestHeightBrushAppliedUnderMouse()
	{
		EditTerrainMode kMode = new EditTerrainMode();
		Panel.PushMode( kMode );
		Assertion.Assert( !kMode.HandleMouseDown( new MouseEventArgs( MouseButtons.Right, 1, 150, 120, 0 ) ) );
		TerrainHeightBrush kBrush = (TerrainHeightBrush)Brush( new TerrainHeightBrush(), 100.0f );
		kBrush.ApplyMode = (int)TerrainHeightBrush.ApplyModes.APPLY_MODE_ABSOLUTE;
		kBrush.Strength = 0.25f;
		kMode.Brush = kBrush;
		Assertion.Assert( kMode.HandleMouseDown( Left( 150, 120 ) ) );
		Panel.PopMode();
		Assertion.Assert( Height( 150, 120 ) > 0.0f );
		Assertion.AssertEquals( 0.25f * Terrain.VerticalSize, Height( 150, 120 ) );
		Assertion.AssertEquals( 0.0f, Height( 300, 300 ) );
	}

	/// <summary>
	/// The Brushes palette: an apply mode picked while no document is open, a Relative strength
	/// typed below the range, and a brush edited as ItemActivate's OK button leaves it, which keeps
	/// the icons of the brushes after it.
	/// </summary>
	public void TestBrushesPaletteEdits()
	{
		HabitatBrushes kBrushes = (HabitatBrushes)Palette( "Brushes" );
		ComboBox kApplyMode = (ComboBox)TestHelpers.Field( kBrushes, "ApplyModeCB" );
		TextBox kStrength = (TextBox)TestHelpers.Field( kBrushes, "StrengthTB" );
		TrackBar kTrack = (TrackBar)TestHelpers.Field( kBrushes, "StrengthTrack" );
		ListView kView = (ListView)TestHelpers.Field( kBrushes, "BrushView" );
		SLEDDoc kShown = kBrushes.Document;
		ListViewItem kFirst = null, kSecond = null;
		try
		{
			kBrushes.Document = null;
			kApplyMode.SelectedIndex = 2;
			kBrushes.Document = m_kDoc;
			kApplyMode.SelectedIndex = 0;
			kStrength.Text = "-100";
			Assertion.AssertEquals( -100, kTrack.Value );
			kStrength.Text = ( -2 * Terrain.VerticalSize ).ToString();
			Assertion.AssertEquals( -100, kTrack.Value );

			kFirst = BrushItem( kView, Color.Red );
			kSecond = BrushItem( kView, Color.Blue );
			HabitatBrush kBrush = (HabitatBrush)kFirst.GetType().GetProperty( "Brush" ).GetValue( kFirst, null );
			kBrush.ImagePath = BrushImage( "edited", Color.Green );
			kFirst.GetType().GetMethod( "UpdateFromBrush" ).Invoke( kFirst, null );
			Assertion.AssertEquals( Color.Green.ToArgb(), ((Bitmap)kView.LargeImageList.Images[kFirst.ImageIndex]).GetPixel( 4, 4 ).ToArgb() );
			Assertion.AssertEquals( Color.Blue.ToArgb(), ((Bitmap)kView.LargeImageList.Images[kSecond.ImageIndex]).GetPixel( 4, 4 ).ToArgb() );
		}
		finally
		{
			kView.Items.Remove( kFirst );
			kView.Items.Remove( kSecond );
			kBrushes.Document = kShown;
		}
	}

	/// <summary>
	/// A small picture of one colour in the test folder.
	/// </summary>
	private string BrushImage( string sName, Color c )
	{
		string sImage = Path.Combine( m_sFolder, sName + ".png" );
		Bitmap kImage = new Bitmap( 8, 8 );
		Graphics.FromImage( kImage ).Clear( c );
		kImage.Save( sImage, ImageFormat.Png );
		return sImage;
	}

	/// <summary>
	/// A brush listed as the palette's Add item lists it once the brush edit dialog is closed.
	/// </summary>
	private ListViewItem BrushItem( ListView kView, Color c )
	{
		HabitatBrush kBrush = new HabitatBrush();
		kBrush.ImagePath = BrushImage( c.Name, c );
		kBrush.WorldSizeX = kBrush.WorldSizeZ = 64;
		Type kItemType = typeof(HabitatBrushes).GetNestedType( "HabitatBrushListItem", System.Reflection.BindingFlags.NonPublic );
		ListViewItem kItem = (ListViewItem)Activator.CreateInstance( kItemType, new object[] { kBrush } );
		kView.Items.Add( kItem );
		kItemType.GetMethod( "UpdateFromBrush" ).Invoke( kItem, null );
		return kItem;
	}

	/// <summary>
	/// A water plane's height is edited with the terrain height editor; its "Select from terrain"
	/// mode writes the height under the click into the property when the editor closes.
	/// </summary>
	public void TestHeightPickedFromTerrain()
	{
		TerrainHeightBrush kBrush = (TerrainHeightBrush)Brush( new TerrainHeightBrush(), 100.0f );
		kBrush.ApplyMode = (int)TerrainHeightBrush.ApplyModes.APPLY_MODE_ABSOLUTE;
		kBrush.Strength = 0.25f;
		TeslaClientSLED.SLEDInstance.ApplyHeightBrush( Terrain, kBrush, Ground( 150, 120 ).x, Ground( 150, 120 ).y );

		TerrainWaterPlane kWater = new TerrainWaterPlane();
		kWater.CreateRemote();
		kWater.QueryRemote();
		Terrain.AddWaterPlane( kWater );
		Property kHeight = PropertySet.CreatePropertySet( kWater ).FindProperty( "Height" );
		Assertion.AssertEquals( typeof(TerrainHeightEditor), kHeight.Editor );
		TerrainHeightEditor kEditor = (TerrainHeightEditor)Activator.CreateInstance( kHeight.Editor );
		kEditor.EditProperty = kHeight;
		PickTerrainHeightEnvironmentMode kPick = new PickTerrainHeightEnvironmentMode( Panel, (TerrainHeightEditorControl)kEditor.Control );
		Panel.PushMode( kPick );
		Assertion.Assert( kPick.HandleMouseDown( Left( 150, 120 ) ) );
		kEditor.Close();
		Assertion.AssertEquals( 0.25f * Terrain.VerticalSize, kWater.Height );
	}
}
}
