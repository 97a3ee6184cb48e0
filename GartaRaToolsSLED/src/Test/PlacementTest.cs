using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// The placement view's jobs on the open document, through the modes, the world and the camera
/// as the view calls them, with the renderer stand-in's flat ground at height 0. The camera looks
/// straight down from 5000; the mouse is put where a user's would be, near the view's top left.
/// </summary>
public class PlacementTest : TestCase
{
	private PlacementView m_kView;
	private TeslaViewPanelSLED m_kPanel;
	private GameWorld m_kWorld;
	private SLEDCamera m_kCamera;
	private PlacementMode m_kMode;

	public PlacementTest( String name ) : base( name ) {}

	protected override void SetUp()
	{
		m_kView = MainForm.theForm.PlacementView;
		m_kPanel = m_kView.TeslaViewPanelSLED;
		m_kWorld = m_kPanel.World;
		m_kCamera = m_kPanel.SLEDCamera;
		m_kCamera.ViewType = ViewType.TopDown;
		m_kCamera.Position = Vector3D.CreateVector3D( 0.0f, 5000.0f, 0.0f );
		m_kCamera.Update();
		m_kCamera.RefreshWorldToScreen();
		m_kWorld.GridController.Height = 0.0f;
		m_kMode = new PlacementMode();
		m_kMode.Parent = m_kPanel;
	}

	protected override void TearDown()
	{
		m_kWorld.ClearSelection( true );
		foreach ( GameObject o in new ArrayList( m_kWorld.Objects ) )
		{
			m_kWorld.RemoveObject( o, true );
		}
		m_kWorld.GridController.Height = 0.0f;
	}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(PlacementTest) );
			return suite;
		}
	}

	/// <summary>
	/// Puts the mouse over point p of the view and returns p.
	/// </summary>
	private Point Mouse( int x, int y )
	{
		Cursor.Position = m_kPanel.PointToScreen( new Point( x, y ) );
		return new Point( x, y );
	}

	private MouseEventArgs Button( MouseButtons b, Point p )
	{
		return new MouseEventArgs( b, 1, p.X, p.Y, 0 );
	}

	/// <summary>
	/// Drops a type from the Object Types palette at view point (x, y) and returns the new object.
	/// </summary>
	private GameObject Drop( string sType, int x, int y )
	{
		ArrayList kBefore = new ArrayList( m_kWorld.Objects );
		Point p = m_kPanel.PointToScreen( Mouse( x, y ) );
		m_kMode.HandleDragDrop( new DragEventArgs( new DataObject( DataFormats.Text, sType ), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy ) );
		foreach ( GameObject o in m_kWorld.Objects )
		{
			if ( !kBefore.Contains( o ) )
				return o;
		}
		return null;
	}

	private Vector3D Ground( int x, int y )
	{
		Vector3D v;
		Assertion.Assert( m_kCamera.GetGroundPoint( x, y, out v ) );
		return v;
	}

	private static void Near( Vector3D a, Vector3D b )
	{
		Assertion.Assert( a.ToString() + " / " + b.ToString(), ( a - b ).GetMagnitude() < 0.1f );
	}

	private static void Near( float a, float b )
	{
		Assertion.AssertEquals( Math.Round( a, 2 ), Math.Round( b, 2 ) );
	}

	/// <summary>
	/// Saves the document, reads it back into a new one, and removes the files.
	/// </summary>
	private static SLEDDoc SaveAndRead( SLEDDoc kDoc )
	{
		string sFile = App.TeslaDir + "Missions/PlacementTest.mix";
		kDoc.Serialize( sFile );
		SLEDDoc kRead = new SLEDDoc();
		kRead.Unserialize( sFile );
		System.IO.File.Delete( sFile );
		System.IO.File.Delete( System.IO.Path.ChangeExtension( sFile, ".mhx" ) );
		return kRead;
	}

	private void Click( string sMenuItem )
	{
		TestHelpers.ClickMenu( m_kView, sMenuItem );
	}

	/// <summary>
	/// A type dropped on the view lands on the ground point under the mouse.
	/// </summary>
	public void TestDropPlacesOnGround()
	{
		GameObject o = Drop( "P40", 60, 50 );
		Assertion.AssertEquals( "P40", o.Type.Name );
		Near( Ground( 60, 50 ), o.Position );
	}

	/// <summary>
	/// Above a raised grid, objects are placed on the grid unless their category locks them to
	/// the ground or the sea; a second object of a type gets a name of its own.
	/// </summary>
	public void TestDropSnapsByCategory()
	{
		m_kWorld.GridController.Height = 100.0f;
		Near( 100.0f, Drop( "P40", 60, 50 ).Position.y );
		Near( 0.0f, Drop( "Truck", 80, 50 ).Position.y );
		GameObject o = Drop( "Destroyer", 100, 50 );
		Near( 0.0f, o.Position.y );
		Assertion.Assert( Drop( "Destroyer", 120, 50 ).Name != o.Name );
		float fSea = m_kWorld.SeaLevel;
		m_kWorld.SeaLevel = 30.0f;
		try
		{
			Near( 30.0f, Drop( "Destroyer", 140, 50 ).Position.y );
		}
		finally
		{
			m_kWorld.SeaLevel = fSea;
		}
	}

	/// <summary>
	/// Camera > Create to Camera puts the type chosen in Object Types at the camera, turned
	/// as the camera is, and selects it; turning the object afterwards leaves the camera alone.
	/// </summary>
	public void TestCreateToCamera()
	{
		MainForm.theForm.MissionObjectTypeTree.SelectedNode = MainForm.theForm.MissionObjectTypeTree.Nodes[0].Nodes[0];
		Click( "menuItemCreateToCamera" );
		GameObject o = m_kWorld.CurrentSelectedObject;
		Assertion.AssertEquals( MainForm.theForm.MissionObjectTypeTree.Nodes[0].Nodes[0].Text, o.Type.Name );
		Near( m_kCamera.Position, o.Position );
		m_kMode.HandleKeyDown( new KeyEventArgs( Keys.NumPad4 ) );
		Near( Vector3D.NegYAxis, m_kCamera.Direction );
	}

	/// <summary>
	/// A click selects the object under the mouse alone, and the Properties palette shows it.
	/// </summary>
	public void TestClickSelects()
	{
		GameObject a = Drop( "P40", 60, 50 );
		GameObject b = Drop( "P40", 150, 50 );
		m_kMode.HandleMouseDown( Button( MouseButtons.Left, Mouse( 60, 50 ) ) );
		m_kMode.HandleMouseUp( Button( MouseButtons.Left, Mouse( 60, 50 ) ) );
		m_kMode.HandleMouseDown( Button( MouseButtons.Left, Mouse( 150, 50 ) ) );
		m_kMode.HandleMouseUp( Button( MouseButtons.Left, Mouse( 150, 50 ) ) );
		Assertion.AssertEquals( 1, m_kWorld.SelectedObjects.Count );
		Assertion.AssertEquals( b, m_kWorld.CurrentSelectedObject );
		Assertion.AssertEquals( b, MainForm.GetEditObject() );
	}

	/// <summary>
	/// A left drag from empty ground selects the objects inside the box and no other.
	/// </summary>
	public void TestBoxSelects()
	{
		GameObject a = Drop( "P40", 40, 40 );
		GameObject b = Drop( "Truck", 90, 70 );
		GameObject c = Drop( "P40", 160, 40 );
		m_kMode.HandleMouseDown( Button( MouseButtons.Left, Mouse( 20, 20 ) ) );
		m_kMode.HandleMouseMove( Button( MouseButtons.Left, Mouse( 120, 100 ) ), new Point( 100, 80 ) );
		m_kMode.HandleMouseUp( Button( MouseButtons.Left, Mouse( 120, 100 ) ) );
		Assertion.AssertEquals( 2, m_kWorld.SelectedObjects.Count );
		Assertion.Assert( m_kWorld.SelectedObjects.Contains( a ) && m_kWorld.SelectedObjects.Contains( b ) );
	}

	/// <summary>
	/// A left drag that starts on an object moves it with the mouse across the grid.
	/// </summary>
	public void TestDragMoves()
	{
		GameObject o = Drop( "P40", 60, 50 );
		m_kMode.HandleMouseDown( Button( MouseButtons.Left, Mouse( 60, 50 ) ) );
		m_kMode.HandleMouseMove( Button( MouseButtons.Left, Mouse( 100, 80 ) ), new Point( 40, 30 ) );
		m_kMode.HandleMouseUp( Button( MouseButtons.Left, Mouse( 100, 80 ) ) );
		Near( Ground( 100, 80 ), o.Position );
	}

	/// <summary>
	/// NumPad8 turns the selection 10 degrees about X and + raises it by 50; Delete removes it.
	/// </summary>
	public void TestKeysRotateMoveDelete()
	{
		GameObject o = Drop( "P40", 60, 50 );
		Vector3D kStart = o.Position;
		m_kWorld.SelectObject( o, true );
		m_kMode.HandleKeyDown( new KeyEventArgs( Keys.NumPad8 ) );
		m_kMode.HandleKeyDown( new KeyEventArgs( Keys.Add ) );
		float x, y, z;
		o.Rotation.ToXYZAngles( out x, out y, out z );
		Near( 10.0f, (float)Math3D.RadToDeg( x ) );
		Near( kStart + Vector3D.CreateVector3D( 0.0f, 50.0f, 0.0f ), o.Position );
		m_kMode.HandleKeyDown( new KeyEventArgs( Keys.Delete ) );
		Assertion.AssertNull( m_kWorld.GetObject( o.Name ) );
	}

	/// <summary>
	/// A locked object keeps its place under the keys and is not deleted.
	/// </summary>
	public void TestLockedNotMoved()
	{
		GameObject o = Drop( "P40", 60, 50 );
		Vector3D kStart = o.Position;
		o.Locked = true;
		m_kWorld.SelectObject( o, true );
		m_kMode.HandleKeyDown( new KeyEventArgs( Keys.Add ) );
		m_kMode.HandleKeyDown( new KeyEventArgs( Keys.Delete ) );
		Near( kStart, o.Position );
		Assertion.AssertEquals( o, m_kWorld.GetObject( o.Name ) );
	}

	/// <summary>
	/// With the gizmo's X axis under the mouse, a right drag turns the selection about X.
	/// </summary>
	public void TestAxisRotation()
	{
		GameObject o = Drop( "P40", 60, 50 );
		m_kWorld.SelectObject( o, true );
		Vector3D p = o.Position + Vector3D.CreateVector3D( 5.0f, 0.0f, 0.1f );
		m_kWorld.AxisController.SetSelectedRotationAxis( p + Vector3D.YAxis * 100.0f, p - Vector3D.YAxis * 100.0f );
		Assertion.AssertEquals( AxisControl.Axis.X, m_kWorld.AxisController.SelectedAxis );
		m_kMode.HandleMouseMove( Button( MouseButtons.Right, Mouse( 60, 50 ) ), new Point( 0, m_kPanel.Height / 8 ) );
		float x, y, z;
		o.Rotation.ToXYZAngles( out x, out y, out z );
		Assertion.AssertEquals( -45.0, Math.Round( Math3D.RadToDeg( x ) ) );
	}

	/// <summary>
	/// Placement Settings: a spacing set while the grid is hidden leaves it hidden and is used
	/// once it is shown; a fractional spacing such as 11.29 builds the grid.
	/// </summary>
	public void TestGridSpacing()
	{
		GridControl kGrid = m_kWorld.GridController;
		try
		{
			kGrid.Visible = false;
			kGrid.GridSpacing = 50.0f;
			Assertion.Assert( !kGrid.Visible );
			Assertion.AssertNull( TestHelpers.Field( kGrid, "GridLineGroup" ) );
			kGrid.Visible = true;
			Assertion.AssertNotNull( TestHelpers.Field( kGrid, "GridLineGroup" ) );
			kGrid.GridSpacing = (float)11.29m;
		}
		finally
		{
			kGrid.Visible = true;
			kGrid.GridSpacing = 100.0f;
		}
	}

	/// <summary>
	/// Camera > Move to Camera puts the object chosen in Mission Objects at the camera.
	/// </summary>
	public void TestMoveToCamera()
	{
		GameObject o = Drop( "P40", 60, 50 );
		m_kWorld.SelectObject( o, true );
		Click( "menuItemMovetoCamera" );
		Near( m_kCamera.Position, o.Position );
	}

	/// <summary>
	/// Add Next, then a click on another waypoint, links the two, and the link is saved and
	/// read back.
	/// </summary>
	public void TestWaypointLinkSaved()
	{
		LinkableGameObject a = (LinkableGameObject)Drop( "NavPoint", 60, 50 );
		LinkableGameObject b = (LinkableGameObject)Drop( "NavPoint", 150, 50 );
		Assertion.AssertNull( a.Next );
		m_kWorld.SelectObject( a, true );
		WaypointMode kLink = new WaypointMode( m_kPanel, WaypointMode.WaypointAddMode.NEXT );
		m_kPanel.PushMode( kLink );
		kLink.HandleMouseDown( Button( MouseButtons.Left, Mouse( 150, 50 ) ) );
		Assertion.AssertEquals( b, a.Next );
		Assertion.AssertEquals( a, b.Previous );

		SLEDDoc kRead = SaveAndRead( m_kWorld.Document );
		LinkableGameObject kReadA = (LinkableGameObject)kRead.World.GetObject( a.Name );
		Assertion.AssertEquals( b.Name, kReadA.Next.Name );
		kRead.World.Cleanup();
	}

	/// <summary>
	/// A middle drag pans the camera against the ground under the mouse, and the wheel moves
	/// it a step of its distance's power of ten away from the ground point it looks at.
	/// </summary>
	public void TestCameraPanAndZoom()
	{
		CameraMode kCamera = new CameraMode( m_kPanel );
		Vector3D kExpected = m_kCamera.Position - ( Ground( 80, 50 ) - Ground( 60, 50 ) );
		kCamera.HandleMouseMove( Button( MouseButtons.Middle, Mouse( 80, 50 ) ), new Point( 20, 0 ) );
		Near( kExpected, m_kCamera.Position );
		kCamera.HandleMouseWheel( new MouseEventArgs( MouseButtons.None, 0, 80, 50, 120 ) );
		Near( 6000.0f, m_kCamera.Position.y );
	}

	/// <summary>
	/// The item of the view's menu as the main window shows it: Mono's merged copy.
	/// </summary>
	private MenuItem Shown( string sMenu, string sItem )
	{
		foreach ( MenuItem kTop in m_kView.MergedMenu.MenuItems )
		{
			foreach ( MenuItem m in kTop.MenuItems )
			{
				if ( kTop.Text == sMenu && m.Text == sItem )
					return m;
			}
		}
		return null;
	}

	/// <summary>
	/// The mark of Camera > Free / Top Down and of Animation's rates moves to the item
	/// chosen in the menu the main window shows.
	/// </summary>
	public void TestCameraAndAnimationMarksFollow()
	{
		Shown( "Camera", "Free" ).PerformClick();
		Assertion.Assert( Shown( "Camera", "Free" ).Checked );
		Assertion.Assert( !Shown( "Camera", "Top Down " ).Checked );
		Shown( "Camera", "Top Down " ).PerformClick();
		Assertion.Assert( !Shown( "Camera", "Free" ).Checked );
		Shown( "Animation", "10 fps" ).PerformClick();
		Assertion.Assert( Shown( "Animation", "10 fps" ).Checked );
		Shown( "Animation", "None" ).PerformClick();
		Assertion.Assert( Shown( "Animation", "None" ).Checked );
		Assertion.Assert( !Shown( "Animation", "10 fps" ).Checked );
	}

	/// <summary>
	/// Unchecking a type in Object Types filters its objects: they leave the mission list and
	/// a click no longer selects them. Filtering Options shows the category filtered, and its Show
	/// all clears the filter.
	/// </summary>
	public void TestFilteredTypeNotSelectable()
	{
		GameObject o = Drop( "P40", 60, 50 );
		TreeNode kNode = MainForm.theForm.MissionObjectTypeTree.Nodes[0].Nodes[0];
		Assertion.AssertEquals( "P40", kNode.Text );
		Control kFilters = ((TabPage)TestHelpers.Field( TestHelpers.Palette( "Filtering Options" ), "m_page" )).Controls[0];
		CheckedListBox kCategories = (CheckedListBox)TestHelpers.Field( kFilters, "CategoryList" );
		kNode.Checked = false;
		try
		{
			foreach ( object th in m_kWorld.Filtered )
			{
				Assertion.Assert( th != o );
			}
			m_kMode.HandleMouseDown( Button( MouseButtons.Left, Mouse( 60, 50 ) ) );
			Assertion.AssertEquals( 0, m_kWorld.SelectedObjects.Count );
			Assertion.Assert( !kCategories.GetItemChecked( kCategories.Items.IndexOf( "Plane" ) ) );
			TestHelpers.Call( kFilters, "ShowAll_Click", null, EventArgs.Empty );
			Assertion.Assert( kCategories.GetItemChecked( kCategories.Items.IndexOf( "Plane" ) ) );
			Assertion.Assert( !MainForm.theForm.ObjectFilter.IsTraitHolderFiltered( o ) );
		}
		finally
		{
			kNode.Checked = true;
		}
		m_kWorld.SelectObject( o, true );
		Assertion.AssertEquals( o, m_kWorld.CurrentSelectedObject );
	}

	/// <summary>
	/// The mission boundaries are saved with the mission and read back.
	/// </summary>
	public void TestMissionBoundsSaved()
	{
		SLEDDoc kDoc = new SLEDDoc();
		kDoc.MissionProperties.MissionBounds = RectangleF.FromLTRB( -950.0f, 340.0f, -870.0f, 420.0f );
		SLEDDoc kRead = SaveAndRead( kDoc );
		Assertion.AssertEquals( kDoc.MissionProperties.MissionBounds, kRead.MissionProperties.MissionBounds );
		kDoc.World.Cleanup();
		kRead.World.Cleanup();
	}
}
}
