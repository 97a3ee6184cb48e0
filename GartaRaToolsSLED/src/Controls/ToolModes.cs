/*
 * Tool modes and on-screen handles for painting habitat masks, picking terrain heights and drawing
 * roads on the SLED view panel. PaintHabitatMode stamps a brush into a binary mask layer at the
 * ground point under the cursor. While the mode has focus, it also keeps a preview layer (a
 * template clone with a texture mask) that follows the cursor. RoadEditMode turns a left-button
 * drag into a new road, or into a new curve on the selected pointer's road, then hands the drag to
 * that curve's end RoadPointer. RoadControlManager keeps one list of RoadPointer controls per
 * road, and the curve handlers it subscribed, in sync with road and curve add and remove events.
 * Each RoadPointer marks a curve end or a joint between two curves and owns up to two
 * RoadControlPointer handles; dragging either writes ground coordinates back into the curves and
 * refreshes the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;
using Belief.Math3D;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// Painting needs BinaryMaskLayer set to something other than -1 and a non-null Brush. The
	/// preview pair m_kDummyLayer and m_kTextureMask is built by CreateDummyLayer and torn down by
	/// DestroyDummyLayer.
	/// </summary>
	public class PaintHabitatMode : ToolMode
	{
		private HabitatTemplate m_kTemplate = null;
		/// <summary>
		/// -1 means no mask layer is chosen; both mouse handlers test for it before painting.
		/// </summary>
		private int		m_iBinaryMaskLayer = -1;
		private HabitatBrush	m_kBrush = null;
		/// <summary>
		/// Preview layer added to the terrain; it is created and cleared together with
		/// m_kTextureMask.
		/// </summary>
		private HabitatLayer	m_kDummyLayer = null;
		private HabitatTextureMask m_kTextureMask = null;

		public PaintHabitatMode() {
		}

		public TeslaViewPanelSLED RealParent {
			get { return (TeslaViewPanelSLED) Parent; }
		}

		public HabitatTemplate Template {
			get { return m_kTemplate; }
			set { m_kTemplate = value; }
		}

		public int BinaryMaskLayer {
			get { return m_iBinaryMaskLayer; }
			set { m_iBinaryMaskLayer = value; }
		}

		public HabitatBrush Brush {
			get { return m_kBrush; }
			set { m_kBrush = value; }
		}

		/// <summary>
		/// A left press paints once, and only when the cursor hits the ground. The left button is
		/// reported as handled even when nothing was painted; other buttons are passed on by
		/// returning false.
		/// </summary>
		public override bool HandleMouseDown( MouseEventArgs e) 
		{
			if ( e.Button == MouseButtons.Left ) {
				if (( BinaryMaskLayer != -1 ) && ( Brush != null )) {
					// Get the X and Z coordinates
					Vector3D v;
					if ( RealParent.SLEDCamera.GetGroundPoint( e.X, e.Y, out v ) ) {

						// Paint at this point.
						TeslaClientSLED.SLEDInstance.BinaryMaskPaint( RealParent.World.Terrain,
																BinaryMaskLayer,
																Brush,
																v.x, 
																v.z );

						// Refresh the window.
						RealParent.Refresh();
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// A left drag paints once per move event, so a stroke is a series of BinaryMaskPaint
		/// stamps. On every move the preview is recentred on the cursor's X/Z. If no preview exists
		/// yet, another build is tried, so a Template or Brush set after focus is picked up on the
		/// next move.
		/// </summary>
		public override bool HandleMouseMove( MouseEventArgs e, Point delta )
		{
			// Get the X and Z coordinates
			Vector3D v;
			bool bOnGround = RealParent.SLEDCamera.GetGroundPoint( e.X, e.Y, out v );
			
			if ( e.Button == MouseButtons.Left ) {
				if (( BinaryMaskLayer != -1 ) && ( Brush != null ) && bOnGround ) {
					// Paint at this point.
					TeslaClientSLED.SLEDInstance.BinaryMaskPaint( RealParent.World.Terrain,
						BinaryMaskLayer,
						Brush,
						v.x, 
						v.z );

					// Refresh the window.
					RealParent.Refresh();
				}

				// During a left drag the panel is redrawn only when paint was applied above; the
				// recentred preview is not refreshed on its own here.
				if ( m_kTextureMask != null ) {
					m_kTextureMask.Center = new Vector2D( v.x, v.z );
				} else {
					CreateDummyLayer();
				}
				return true;
			} else {
				// Without the left button the preview still follows the cursor and the panel is
				// redrawn, but the move returns false.
				if ( m_kTextureMask != null ) {
					m_kTextureMask.Center = new Vector2D( v.x, v.z );
					RealParent.Refresh();
				} else {
					CreateDummyLayer();
				}
			}
			return false;
		}

		/// <summary>
		/// The preview exists only between focus gain and focus loss.
		/// </summary>
		public override void HandleGotFocus()
		{
			CreateDummyLayer();
		}

		public override void HandleLostFocus()
		{
			DestroyDummyLayer();
		}

		/// <summary>
		/// Any existing preview is removed first, so the terrain never holds two. The mask takes
		/// the brush image and its world size in X and Z. CreateRemote runs on the mask and on the
		/// cloned template before the layer is linked to the mask and added to the terrain. Nothing
		/// is built while Template or Brush is null.
		/// </summary>
		public void CreateDummyLayer()
		{
			if ( m_kDummyLayer != null ) {
				DestroyDummyLayer();
			}

			if ( ( Template != null ) && ( Brush != null ) ) {
				m_kTextureMask = new HabitatTextureMask();
				m_kTextureMask.Filename = Brush.ImagePath;
				// When setting the brush image leaves TextureName empty, the mask is dropped and
				// no preview layer is added.
				if ( m_kTextureMask.TextureName != "" ) {
					m_kTextureMask.Size = new Vector2D( Brush.WorldSizeX, Brush.WorldSizeZ );
					m_kTextureMask.CreateRemote();

					m_kDummyLayer = Template.Clone();
					m_kDummyLayer.CreateRemote();
					m_kDummyLayer.Layer = 99999;
					m_kDummyLayer.Mask = m_kTextureMask;
					RealParent.World.Terrain.AddLayer( m_kDummyLayer );
				} else {
					m_kTextureMask = null;
				}
			}
		}

		/// <summary>
		/// A call with no preview layer does nothing; the mask reference is cleared only together
		/// with the layer.
		/// </summary>
		public void DestroyDummyLayer()
		{
			if ( m_kDummyLayer != null ) {
				RealParent.World.Terrain.RemoveLayer( m_kDummyLayer );
				m_kDummyLayer = null;
				m_kTextureMask = null;
			}
		}
	}

	/// <summary>
	/// While the mouse moves, writes the height of the ground point under the cursor into the
	/// editor's text box. Any button press writes it once more and pops this mode off the panel's
	/// mode stack.
	/// </summary>
	public class PickTerrainHeightEnvironmentMode : ToolMode
	{
		TeslaViewPanelSLED m_kRealParent;
		TerrainHeightEditorControl m_kEditor;

		public PickTerrainHeightEnvironmentMode( TeslaViewPanelSLED kParent,
												 TerrainHeightEditorControl kEditor )
			: base( kParent )
		{
			m_kRealParent = kParent;
			m_kEditor = kEditor;
		}

		public TeslaViewPanelSLED RealParent {
			get { return m_kRealParent; }
		}

		public TerrainHeightEditorControl Editor {
			get { return m_kEditor; }
		}

		public override bool HandleMouseDown(MouseEventArgs e) {
			DoHeightCalc( e.X, e.Y );
			RealParent.PopMode();
			return true;
		}

		public override bool HandleMouseUp(MouseEventArgs e) {
			return false;
		}

		public override bool HandleMouseMove(MouseEventArgs e, Point Delta) {
			DoHeightCalc( e.X, e.Y );
			return true;
		}

		private void DoHeightCalc( int x, int y )
		{
			// Get the X and Z coordinates
			Vector3D v;
			RealParent.SLEDCamera.GetGroundPoint( x, y, out v );
			// double.ToString uses the current culture, so 12.5 shows as "12,5" under a
			// comma-decimal culture.
			Editor.TextBox.Text = v.y.ToString();
		}
	}

	/// <summary>
	/// Curve anchor editing whose owner is a TerrainRiverMesh; River is Owner cast to that type.
	/// </summary>
	public class RiverMeshEditMode : CurveAnchorEditMode
	{
		#region constructor
		public RiverMeshEditMode() {
		}
		#endregion

		public TerrainRiverMesh River {
			get { return (TerrainRiverMesh)Owner; }
			set { Owner = value; }
		}
	}

	/// <summary>
	/// Three Hashtables keyed by Road hold each road's pointer list and its two curve handlers.
	/// Keeping the exact delegate instances lets HandleRoadManagerRemoveRoad unsubscribe them
	/// later.
	/// </summary>
	public class RoadControlManager {

		/// <summary>
		/// Each list holds a road's RoadPointer controls in the order they were added; PaintLines
		/// joins neighbouring entries.
		/// </summary>
		Hashtable m_kRoadToControlArrayMap;
		Hashtable m_kRoadToAddHandlerMap;
		Hashtable m_kRoadToRemoveHandlerMap;
		RoadManagerEventHandler RoadAddHandler;
		RoadManagerEventHandler RoadRemoveHandler;
		RoadPointer m_kSelectedControl = null;

		TeslaViewPanelSLED m_kParent;
		GameWorld m_kWorld;

		bool m_bVisible;

		#region constructor
		/// <summary>
		/// Subscribes to road add/remove and camera updates, then replays the roads already in the
		/// world through the same handlers: each road first, then each of its curves in turn.
		/// Existing roads therefore get the same pointers as new ones. Ending with Visible = false
		/// hides every pointer and turns off edit mode on all roads.
		/// </summary>
		public RoadControlManager(TeslaViewPanelSLED kParent) {

			// setup arrays
			m_kParent = kParent;
			m_kWorld = kParent.World;
			m_kRoadToAddHandlerMap = new Hashtable();
			m_kRoadToRemoveHandlerMap = new Hashtable();
			m_kRoadToControlArrayMap = new Hashtable();

			// Setup event handlers
			RoadAddHandler = new RoadManagerEventHandler(HandleRoadManagerAddRoad);
			World.RoadManager.RoadAdded += RoadAddHandler;

			RoadRemoveHandler = new RoadManagerEventHandler(HandleRoadManagerRemoveRoad);
			World.RoadManager.RoadRemoved += RoadRemoveHandler;

			Parent.theCamera.Updated += new EventHandler(OnCameraUpdate);

			// deal with any native roads
			foreach( Road road in m_kWorld.RoadManager.Roads ) {
				HandleRoadManagerAddRoad( m_kWorld.RoadManager, new RoadManagerEventArgs( road ) );
				foreach( RoadCurve curve in road.Curves ) {
					HandleRoadAddCurve( road, new RoadEventArgs( curve ) );
				}
			}

			Visible = false;
		}

		#endregion
		#region properties
		public TeslaViewPanelSLED Parent {
			get { return m_kParent; }
		}
		
		public GameWorld World {
			get { return m_kWorld; }
			set { m_kWorld = value; }
		}

		/// <summary>
		/// Showing or hiding applies to every pointer and to the edit mode of every road, and it
		/// always clears the selection. Showing also repositions all pointers at once, because
		/// OnCameraUpdate skips them while hidden.
		/// </summary>
		public bool Visible {
			set {
				m_bVisible = value;
				foreach( ArrayList controlList in m_kRoadToControlArrayMap.Values ) {
					foreach( RoadPointer control in controlList ) {
						control.ControlVisible = value;
					}
				}
				foreach( Road road in m_kWorld.RoadManager.Roads ) {
					road.EditMode = value;
				}
				if( value ) {
					OnCameraUpdate( null, null );
				}
				SelectedControl = null;
			}
			get { return m_bVisible; }
		}

		public RoadPointer SelectedControl {
			get { return m_kSelectedControl; }
			// Deselects the old pointer before storing the new one, and sends the new pointer's
			// road to MainForm.SetEditObject. It does not set Selected on the new pointer;
			// RoadPointer.Selected does that itself and then calls this. Setting null only
			// deselects.
			set {
				if( m_kSelectedControl != null ) {
					m_kSelectedControl.Selected = false;
				}
				m_kSelectedControl = value;
				if( m_kSelectedControl != null ) {
					MainForm.SetEditObject( m_kSelectedControl.Road );
				}
			}
		}

		#endregion

		/// <summary>
		/// Moves every pointer to the screen projection of its world point after a camera change;
		/// while hidden, pointers keep their old place.
		/// </summary>
		public void OnCameraUpdate( object source, EventArgs e ) {
			if( Visible ) {
				foreach( ArrayList controlList in m_kRoadToControlArrayMap.Values ) {
					foreach( RoadPointer control in controlList ) {
						control.UpdatePosition();
					}
				}
			}
		}

		/// <summary>
		/// Gives a road an empty pointer list; its pointers come later from HandleRoadAddCurve.
		/// Hashtable.Add throws ArgumentException if the same road is added twice.
		/// </summary>
		public void HandleRoadManagerAddRoad( object source, RoadManagerEventArgs e ) {

			// Create an array to hold the pointers needed for this road
			ArrayList ControlList = new ArrayList();

			// create and setup a handler for adding a segment to this road;
			RoadEventHandler AddSegmentHandler = new RoadEventHandler(HandleRoadAddCurve);
			RoadEventHandler DelSegmentHandler = new RoadEventHandler(HandleRoadRemoveCurve);
			e.Road.CurveAdded += AddSegmentHandler;
			e.Road.CurveRemoved += DelSegmentHandler;
			m_kRoadToAddHandlerMap.Add( e.Road, AddSegmentHandler );
			m_kRoadToRemoveHandlerMap.Add( e.Road, DelSegmentHandler );

			// Store the array
			m_kRoadToControlArrayMap.Add( e.Road, ControlList );
		}

		/// <summary>
		/// Undoes HandleRoadManagerAddRoad. The curve handlers are detached with the stored
		/// delegates, every pointer leaves the panel (clearing the selection if it was one of
		/// them), and the road's three map entries are removed.
		/// </summary>
		public void HandleRoadManagerRemoveRoad( object source, RoadManagerEventArgs e ) {
			// Remove those pesky controls
			
			// Remove the event handler from the road
			RoadEventHandler AddSegmentHandler = (RoadEventHandler)m_kRoadToAddHandlerMap[e.Road];
			RoadEventHandler DelSegmentHandler = (RoadEventHandler)m_kRoadToRemoveHandlerMap[e.Road];
			e.Road.CurveAdded -= AddSegmentHandler;
			e.Road.CurveRemoved -= DelSegmentHandler;

			// Grab the array
			ArrayList ControlList = (ArrayList)m_kRoadToControlArrayMap[e.Road];
			// Delete all the controls
			foreach( RoadPointer control in ControlList ) {
				Parent.Controls.Remove( control );
				if( SelectedControl == control ) {
					SelectedControl = null;
				}
			}
			ControlList.Clear();

			m_kRoadToAddHandlerMap.Remove(e.Road);
			m_kRoadToRemoveHandlerMap.Remove(e.Road);
			m_kRoadToControlArrayMap.Remove(e.Road);
			
			Parent.Refresh();
		}

		/// <summary>
		/// A road's first curve gets two pointers: one starting it, with that curve's start handle
		/// hidden, and one ending it. Each later curve reuses the previous curve's end pointer as
		/// its own start and adds a new end pointer. Example: curves A, B and C added in turn give
		/// [A start, A end/B start, B end/C start, C end], four pointers for three curves.
		/// </summary>
		public void HandleRoadAddCurve( object source, RoadEventArgs e ) {
			
			// Find the array this road is stored in
			ArrayList ControlList = (ArrayList)m_kRoadToControlArrayMap[source];

			Road road = (Road)source;

			// Find the previous curve in the road.
			RoadCurve prevCurve = road.GetPrevious( e.Curve );

			if( prevCurve != null ) {
				// if there is a previous curve, split the road pointer and
				// assign one side to the previous curve, the other to the
				// new curve
				RoadPointer prevPointerStart, prevPointerEnd;
				// The pointer ending the previous curve also becomes the new curve's start, so
				// dragging that joint edits both curves.
				FindEditControls( ControlList, prevCurve, out  prevPointerStart, out  prevPointerEnd );

				// Adjust the previous pointer
				prevPointerEnd.StartCurve = e.Curve;
				// Add the new pointer
				RoadPointer newPointer = new RoadPointer();
				// The pointer joins the panel's Controls before EndCurve is set. The EndCurve
				// setter reaches the panel through RealParent to add its handle and to position
				// itself.
				Parent.Controls.Add( newPointer );
				ControlList.Add( newPointer );
				newPointer.EndCurve = e.Curve;
				// New pointers show while the road controls do, like the ones Visible shows.
				newPointer.ControlVisible = m_bVisible;

			} else {
				// Just add the new control
				RoadPointer newPointerStart = new RoadPointer();
				Parent.Controls.Add( newPointerStart );
				ControlList.Add( newPointerStart );
				newPointerStart.StartCurve = e.Curve;
				newPointerStart.ControlVisible = m_bVisible;
				// hide the start control
				newPointerStart.StartControl.Visible = false;

				RoadPointer newPointerEnd = new RoadPointer();
				Parent.Controls.Add( newPointerEnd );
				ControlList.Add( newPointerEnd );
				newPointerEnd.EndCurve = e.Curve;
				newPointerEnd.ControlVisible = m_bVisible;
				// A new road takes the edit mode that Visible gave the roads already there.
				road.EditMode = m_bVisible;
			}
		}

		/// <summary>
		/// Keeps one pointer per joint. For a middle curve, its start pointer is retargeted to
		/// start the next curve and its end pointer is dropped. For the first curve, its start
		/// pointer goes and the end pointer stops ending it. For the last curve, its end pointer
		/// goes and the start pointer stops starting it. Example: removing B from [P0, P1 A/B, P2
		/// B/C, P3] leaves [P0, P1 A/C, P3].
		/// </summary>
		public void HandleRoadRemoveCurve( object source, RoadEventArgs e ) {

			// Find the array this road is stored in
			ArrayList ControlList = (ArrayList)m_kRoadToControlArrayMap[source];

			Road road = (Road)source;

			// Find the previous and next curves in the road.
			RoadCurve prevCurve = road.GetPrevious( e.Curve );
			RoadCurve nextCurve = road.GetNext( e.Curve );

			RoadPointer pointerStart, pointerEnd;
			FindEditControls( ControlList, e.Curve, out  pointerStart, out  pointerEnd );

			if( nextCurve != null && prevCurve != null ) {
				// We're in the middle of the road, so join the previous with the next and delete this one
				pointerStart.StartCurve = nextCurve;

				RemovePointer( pointerEnd, ControlList );
			} else if( nextCurve != null ) {
				// We're at the start of the road, delete the whole start control

				pointerEnd.EndCurve = null;
				RemovePointer( pointerStart, ControlList );
			} else if( prevCurve != null) {
				// We're at the end of the road, delete the end control
				pointerStart.StartCurve = null;
				RemovePointer( pointerEnd, ControlList );
			}

			Parent.Refresh();
		}

		/// <summary>
		/// Drops a pointer from the road's list and from the panel, and clears the selection if it
		/// was the selected pointer.
		/// </summary>
		private void RemovePointer( RoadPointer p, ArrayList controlList ) {
			controlList.Remove( p );
			Parent.Controls.Remove( p );
			if( SelectedControl == p ) {
				SelectedControl = null;
			}
		}

		/// <summary>
		/// Linear scan: StartControl is the pointer whose StartCurve is c, and EndControl the one
		/// whose EndCurve is c; either stays null without a match. Because of the else-if, a
		/// pointer matching c on both sides counts only as StartControl. With several matches, the
		/// last in list order wins.
		/// </summary>
		public void FindEditControls( ArrayList controlList, RoadCurve c, out RoadPointer StartControl, out RoadPointer EndControl ) {
			StartControl = EndControl = null;
			foreach (RoadPointer ctrl in controlList)  {
				if (ctrl.StartCurve == c) {
					StartControl = ctrl;
				} else if (ctrl.EndCurve == c) {
					EndControl = ctrl;
				}
			}
		}

		public void FindEditControls( RoadCurve c, out RoadPointer StartControl, out RoadPointer EndControl ) {
			// The curve's Parent road must already have an entry in the manager's maps.
			ArrayList ControlList = (ArrayList)m_kRoadToControlArrayMap[c.Parent];
			FindEditControls( ControlList, c, out StartControl, out EndControl );
		}

		/// <summary>
		/// Draws red lines between neighbouring pointers of each road in list order. A green
		/// 2-pixel line joins the selected pointer to each of its control-point handles.
		/// </summary>
		public void PaintLines( Graphics g ) {
			foreach( ArrayList controlList in m_kRoadToControlArrayMap.Values ) {
				RoadPointer last = null;
				foreach( RoadPointer control in controlList ) {
					if( last != null ) {
						g.DrawLine( Pens.Red, last.Center, control.Center );
					}
					last = control;
				}
			}
			if( SelectedControl != null ) {
				Pen p = new Pen(Color.Green, 2.0f);
				if( SelectedControl.StartControl != null ) {
					g.DrawLine( p, SelectedControl.Center, SelectedControl.StartControl.Center );
				}
				if( SelectedControl.EndControl != null ) {
					g.DrawLine( p, SelectedControl.Center, SelectedControl.EndControl.Center );
				}
			}
		}
	}




	/// <summary>
	/// A left press records the start point. The first left-button move then adds either a new road
	/// from that point to the cursor, or a new curve on the selected pointer's road. Control of the
	/// drag then passes to that curve's end pointer.
	/// </summary>
	public class RoadEditMode : ToolMode
	{
		RoadCurve m_kCurrentCurve;
		Vector2D   m_kStartVector;
		float     m_fStartHeight;

		RoadTemplate m_kTemplate = null;

		#region constructor
		public RoadEditMode() {
		}

		#endregion
		public TeslaViewPanelSLED RealParent {
			get { return (TeslaViewPanelSLED)Parent; }
		}

		public RoadTemplate Template {
			get { return m_kTemplate; }
			set { m_kTemplate = value; }
		}

		public RoadCurve CurrentCurve {
			get { return m_kCurrentCurve; }
			set { m_kCurrentCurve = value; }
		}

		/// <summary>
		/// A left press keeps the ground point under the cursor as the start of a new road.
		/// </summary>
		public override bool HandleMouseDown(MouseEventArgs e) {
			if( e.Button == MouseButtons.Left ) {
				Vector3D v;
				RealParent.SLEDCamera.GetGroundPoint( e.X, e.Y, out v );
				// Ground X/Z become the 2D road point and Y the height, the same split used by the
				// curves and the pointers.
				m_kStartVector = new Vector2D( v.x, v.z );
				m_fStartHeight = v.y;
				return true;
			}
			return false;
		}

		public override bool HandleMouseMove(MouseEventArgs e, Point delta) {
			if( e.Button == MouseButtons.Left ) {
				// Get the X and Z coordinates
				Vector3D v;
				RealParent.SLEDCamera.GetGroundPoint( e.X, e.Y, out v );
				
				RoadCurve currentCurve;
				Road currentRoad;

				if( RealParent.RoadControlManager.SelectedControl == null ) {
					if( Template != null ) {
						currentRoad = Template.Create();
					} else {
						currentRoad = new Road();
					}
					RealParent.World.RoadManager.AddRoad( currentRoad );
					// The new road starts where the left button was pressed (HandleMouseDown).
					currentCurve = currentRoad.AddCurve( m_kStartVector, m_fStartHeight, new Vector2D( v.x, v.z ), v.y );

				} else {
					// This AddCurve call takes only the end point, so EndHeight is assigned
					// afterwards.
					currentCurve = RealParent.RoadControlManager.SelectedControl.Road.AddCurve( new Vector2D( v.x, v.z ) );
					currentCurve.EndHeight = v.y;
				}

				// get the road pointers for this
				RoadPointer startPointer, endPointer;
				// The faked press selects the end pointer and records its centre as the drag
				// origin. Capturing the mouse sends later moves to the pointer instead of this
				// mode. Because the new end stays selected, the next drag appends to the same
				// road; a double click clears the selection so the next drag starts a new road.
				RealParent.RoadControlManager.FindEditControls( currentCurve, out startPointer, out endPointer );
				
				// fake a mouse down
				endPointer.FakeMouseDown();

				// Capture the mouse from the end pointer.
				endPointer.Capture = true;

				return true;
			}
			return false;
		}

		public override bool HandleMouseUp(MouseEventArgs e) {
			return false;
		}

		public override bool HandleDoubleClick(EventArgs e) {
			RealParent.RoadControlManager.SelectedControl = null;
			return true;
		}

		public override void HandlePaint(PaintEventArgs e) {
			RealParent.RoadControlManager.PaintLines(e.Graphics);
		}

		/// <summary>
		/// Road pointers are visible only while this mode is on the panel's stack.
		/// </summary>
		public override void HandlePushed() {
			RealParent.RoadControlManager.Visible = true;
		}

		public override void HandlePopped() {
			RealParent.RoadControlManager.Visible = false;
		}
	}

	#region Road Editing Controls
	public partial class RoadPointer : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The curve this pointer starts and the curve it ends: a joint has both, an end of the
		/// road only one.
		/// </summary>
		RoadCurve m_kStartCurve;
		RoadCurve m_kEndCurve;
		
		RoadControlPointer m_kStartControl;
		RoadControlPointer m_kEndControl;

		Road       m_kRoad;
		
		bool m_bSelected;

		/// <summary>
		/// Reset on each press and set by any move, so a right click opens the menu only when the
		/// mouse stayed still after the press.
		/// </summary>
		bool m_bMouseMoved;

		/// <summary>
		/// Point inside this control where the left press happened; drag offsets are measured from
		/// it.
		/// </summary>
		Point last;

		/// <summary>
		/// Starts hidden; the manager shows it through ControlVisible.
		/// </summary>
		public RoadPointer() {

			InitializeComponent();
			ControlVisible = false;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.BackColor = Color.Red;
			this.Name = "RoadPointer";
			this.Size = new Size( 16, 16 );
		}

		#region properties
		public TeslaViewPanelSLED RealParent {
			get { return (TeslaViewPanelSLED)Parent; }
		}

		public Road Road {
			get { return m_kRoad; }
			set { m_kRoad = value; }
		}

		public RoadCurve StartCurve {
			get { return m_kStartCurve; }
			// Stores the curve and takes its road. The pointer is placed only when there is no end
			// curve. The start handle is created once, bound to the curve, added to the panel and
			// then placed. Null removes the handle from the panel. The pointer must already be on
			// the panel, since RealParent is used.
			set {
				m_kStartCurve = value;
				if( value != null ) {
					m_kRoad = value.Parent;

					if( EndCurve == null ) {
						UpdatePosition();
					}
					if( StartControl == null ) {
						StartControl = new RoadControlPointer( true );
					}
					StartControl.Curve = value;
					StartControl.ParentPointer = this;
					RealParent.Controls.Add( StartControl );
					StartControl.UpdatePosition();

				} else {
					if( StartControl != null ) {
						RealParent.Controls.Remove( StartControl );
						StartControl = null;
					}
				}
			}
		}

		public RoadCurve EndCurve {
			get { return m_kEndCurve; }
			// Mirror of StartCurve for the curve this pointer ends and its end handle.
			set {
				m_kEndCurve = value;
				if( value != null ) {
					m_kRoad = value.Parent;

					if( StartCurve == null ) {
						UpdatePosition();
					}
					if( EndControl == null ) {
						EndControl = new RoadControlPointer( false );
					}
					EndControl.Curve = value;
					EndControl.ParentPointer = this;
					RealParent.Controls.Add( EndControl );
					EndControl.UpdatePosition();
				} else {
					if( EndControl != null ) {
						RealParent.Controls.Remove( EndControl );
						EndControl = null;
					}
				}
			}
		}

		public RoadControlPointer StartControl {
			get { return m_kStartControl; }
			set {
				m_kStartControl = value;
			}
		}

		public RoadControlPointer EndControl {
			get { return m_kEndControl; }
			set {
				m_kEndControl = value;
			}
		}

		/// <summary>
		/// Integer halves: a 16x16 pointer at Left 100 has centre X 108, and setting that centre
		/// gives Left 100 again.
		/// </summary>
		public Point Center {
			get {
				return new Point(
					Left+Width/2,
					Top+Height/2 );
			}
			set {
				Left = value.X-Width/2;
				Top = value.Y-Height/2;
			}
		}

		public bool ControlVisible {
			get { return Visible; }
			// Handles are shown only while the pointer is both visible and selected.
			set {
				Visible = value;
				if( StartControl != null ) {
					StartControl.Visible = (value && Selected);
				}
				if( EndControl != null ) {
					EndControl.Visible = (value && Selected);
				}
			}
		}

		public bool Selected {
			get { return m_bSelected; }
			// Selecting registers this pointer with the manager, which deselects the previous one;
			// the pointer then turns yellow and shows its handles. Deselecting turns it red and
			// hides them.
			set {
				m_bSelected = value;
				if( value ) {
					RealParent.RoadControlManager.SelectedControl = this;
					BackColor = Color.Yellow;
					if( StartControl != null ) {
						StartControl.Visible = true;
					}
					if( EndControl != null ) {
						EndControl.Visible = true;
					}
				} else {
					BackColor = Color.Red;
					if( StartControl != null ) {
						StartControl.Visible = false;
					}
					if( EndControl != null ) {
						EndControl.Visible = false;
					}
				}
			}
		}
		#endregion
		
		/// <summary>
		/// Projects the start of StartCurve, or else the end of EndCurve, from world space (x,
		/// height, 2D y as Z) to the screen, centres the pointer there and then moves its handles.
		/// Nothing happens while it is off a panel.
		/// </summary>
		public void UpdatePosition() {
			if( RealParent != null ) {
				Vector3D mid;
				if( StartCurve != null ) {
					mid = new Vector3D( StartCurve.Start.x, StartCurve.StartHeight, StartCurve.Start.y );
					Center = RealParent.theCamera.WorldToScreenPoint( mid );
				} else {
					mid = new Vector3D( EndCurve.End.x, EndCurve.EndHeight, EndCurve.End.y );
					Center = RealParent.theCamera.WorldToScreenPoint( mid );
				}

				UpdateControlPointers();
			}
		}

		private void UpdateControlPointers() {
			if( EndControl != null ) {
				EndControl.UpdatePosition();
			}
			if( StartControl != null ) {
				StartControl.UpdatePosition();
			}
		}

		/// <summary>
		/// A left press selects the pointer if needed and stores the drag origin.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);

			if( e.Button == System.Windows.Forms.MouseButtons.Left ) {
				last.X = e.X;
				last.Y = e.Y;
				if( !Selected ) {
					Selected = true;
					Parent.Refresh();
				}
			}
			
			m_bMouseMoved = false;
		}

		/// <summary>
		/// Acts as if the left button went down on the middle of the pointer, so that a drag
		/// begun elsewhere carries on with it.
		/// </summary>
		public void FakeMouseDown() {
			OnMouseDown( new MouseEventArgs( MouseButtons.Left, 1, Width / 2, Height / 2, 0 ) );
		}

		/// <summary>
		/// Moves the pointer by the cursor's offset from the press point; pressed at (8,8) with the
		/// cursor now at (11,6), it moves 3 right and 2 up. The new centre is taken back to the
		/// ground, and that point and height become both StartCurve's start and EndCurve's end, so
		/// a joint stays joined.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove (e);
			
			if( e.Button == System.Windows.Forms.MouseButtons.Left ) {
				// The cursor is read afresh: under Mono the event's point can be relative to where
				// this pointer was before its last move, and the pointer then runs away.
				Point now = PointToClient( Control.MousePosition );
				now.Offset( -last.X, -last.Y );
				Left += now.X;
				Top += now.Y;

				Vector3D v;
				RealParent.SLEDCamera.GetGroundPoint( Center.X, Center.Y, out v );
				Vector2D p = new Vector2D( v.x, v.z );
				if( StartCurve != null ) {
					StartCurve.Start = p;
					StartCurve.StartHeight = v.y;
					StartCurve.Update();
				}
				if( EndCurve != null ) {
					EndCurve.End = p;
					EndCurve.EndHeight = v.y;
					EndCurve.Update();
				}
				UpdateControlPointers();

				RealParent.Refresh();
			}
			
			m_bMouseMoved = true;
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);

			if( e.Button == System.Windows.Forms.MouseButtons.Right && !m_bMouseMoved ) {
				ContextMenu cm = new ContextMenu();
				cm.MenuItems.Add( "Delete", new EventHandler(OnDelete) );
				Point p = new Point( e.X, e.Y );
				cm.Show( this, p );
			}
		}

		/// <summary>
		/// Removes EndCurve when that curve has a previous curve or this pointer starts nothing;
		/// otherwise removes StartCurve. So the first pointer removes the first curve and the last
		/// pointer the last curve. A joint removes the curve it ends, unless that curve is first,
		/// in which case it removes the next one.
		/// </summary>
		void OnDelete( object source, EventArgs e ) {
			if( EndCurve != null ) {
				if( Road.GetPrevious( EndCurve ) != null || StartCurve == null ) {
					Road.RemoveCurve( EndCurve );
					return;
				}
			}
			Road.RemoveCurve( StartCurve );
		}
	}

	/// <summary>
	/// Handle for one control point of a curve: m_bStart picks StartControl with StartHeight, or
	/// EndControl with EndHeight.
	/// </summary>
	public class RoadControlPointer : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;

		bool m_bMouseMoved = false;

		Road       m_kRoad;
		RoadCurve m_kCurve;
		bool       m_bStart;
		RoadPointer m_kParentPointer;

		public RoadControlPointer( bool bStart ) {
			InitializeComponent();
			m_bStart = bStart;
			Visible = false;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.BackColor = Color.Green;
			this.Name = "RoadControlPointer";
			this.Size = new Size( 8, 8 );
		}

		private Point last;
		#region properties
		public TeslaViewPanelSLED RealParent {
			get { return (TeslaViewPanelSLED)Parent; }
		}

		public Road Road {
			get { return m_kRoad; }
			set { m_kRoad = value; }
		}

		public RoadCurve Curve {
			get { return m_kCurve; }
			set {
				m_kCurve = value;
				if( value != null ) {
					m_kRoad = value.Parent;
					UpdatePosition();
				}
			}
		}

		public Point Center {
			get {
				return new Point(
					Left+Width/2,
					Top+Height/2 );
			}
			set {
				Left = value.X-Width/2;
				Top = value.Y-Height/2;
			}
		}

		public bool Start {
			get { return m_bStart; }
		}

		public RoadPointer ParentPointer {
			get { return m_kParentPointer; }
			set {
				m_kParentPointer = value;
			}
		}
		#endregion
		/// <summary>
		/// Does nothing until the handle is on a panel and has a curve. Setting Curve before the
		/// handle joins Controls therefore leaves it unplaced, which is why RoadPointer calls this
		/// again after adding it.
		/// </summary>
		public void UpdatePosition() {
			if( RealParent != null && Curve != null ) {
				Vector3D res;
				if( m_bStart ) {
					res = new Vector3D( Curve.StartControl.x, Curve.StartHeight, Curve.StartControl.y );
					Center = RealParent.theCamera.WorldToScreenPoint( res );
				} else {
					Vector3D mid = new Vector3D( Curve.EndControl.x, Curve.EndHeight, Curve.EndControl.y );
					Center = RealParent.theCamera.WorldToScreenPoint( mid );
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);

			if( e.Button == System.Windows.Forms.MouseButtons.Left ) {
				last.X = e.X;
				last.Y = e.Y;
			}
			m_bMouseMoved = false;
		}

		/// <summary>
		/// Uses the event point against the press point and writes only the curve's 2D control
		/// point; heights stay unchanged. After Curve.Update, the parent pointer's other handle is
		/// repositioned.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove (e);
			
			if( e.Button == System.Windows.Forms.MouseButtons.Left ) {
				Point now = new Point(e.X, e.Y );
				now.Offset( -last.X, -last.Y );
				Left += now.X;
				Top += now.Y;
				
				Vector2D res;
				RealParent.SLEDCamera.GetGroundPoint( Center.X, Center.Y, out res );
				if( Start ) {
					Curve.StartControl = res;
					Curve.Update();
					if( ParentPointer.EndControl != null ) {
						ParentPointer.EndControl.UpdatePosition();
					}
				} else {
					Curve.EndControl = res;
					Curve.Update();
					if( ParentPointer.StartControl != null ) {
						ParentPointer.StartControl.UpdatePosition();
					}
				}

				RealParent.Refresh();
			}
			m_bMouseMoved = true;
		}
	}
	#endregion
}
