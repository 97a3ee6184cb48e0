using System;
using System.Drawing;
using System.Windows.Forms;

using NUnit.Framework;

using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Schema;
using static GartaRa.Tools.SLED.Test.TestHelpers;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// The logic view's jobs on a page of their own in the open document: nodes made, wired, moved,
/// copied and deleted with the mouse and keys as the canvas receives them, the node and parameter
/// dialogs as their buttons run them, and the page rules underneath.
/// </summary>
public class LogicTest : TestCase
{
	/// <summary>
	/// The canvas with its menu operations and mouse and key handlers opened to the tests.
	/// </summary>
	private class Canvas : LogicControl
	{
		public Canvas()
		{
			Size = new Size( 2400, 2000 );
		}

		public NodeControl Create( Type t, int x, int y )
		{
			return CreateDataNodeAt( t, new Point( x, y ) );
		}

		public NodeControl Insert( Type t )
		{
			return InsertDataNode( t );
		}

		/// <summary>
		/// Moves to (x1, y1), presses, moves to (x2, y2), lets the canvas paint as a window
		/// would, and releases.
		/// </summary>
		public void Drag( MouseButtons b, int x1, int y1, int x2, int y2 )
		{
			OnMouseMove( new MouseEventArgs( MouseButtons.None, 0, x1, y1, 0 ) );
			OnMouseDown( new MouseEventArgs( b, 1, x1, y1, 0 ) );
			OnMouseMove( new MouseEventArgs( b, 0, x2, y2, 0 ) );
			using ( Bitmap kBitmap = new Bitmap( 1, 1 ) )
			{
				using ( Graphics g = Graphics.FromImage( kBitmap ) )
				{
					OnPaint( new PaintEventArgs( g, Rectangle.Empty ) );
				}
			}
			OnMouseUp( new MouseEventArgs( b, 1, x2, y2, 0 ) );
		}

		public void Hover( int x, int y )
		{
			OnMouseMove( new MouseEventArgs( MouseButtons.None, 0, x, y, 0 ) );
		}

		public void Key( Keys k )
		{
			OnKeyDown( new KeyEventArgs( k ) );
		}
	}

	private SLEDDoc m_kDoc;
	private SLEDPage m_kPage;
	private Canvas m_kCanvas;

	public LogicTest( String name ) : base( name ) {}

	protected override void SetUp()
	{
		m_kDoc = MainForm.ActiveSLEDDoc;
		m_kPage = m_kDoc.Logic.AddNewPage();
		m_kCanvas = new Canvas();
		m_kCanvas.EditPage = m_kPage;
	}

	protected override void TearDown()
	{
		m_kDoc.Logic.DeletePage( m_kPage );
		m_kCanvas.Dispose();
	}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(LogicTest) );
			return suite;
		}
	}

	private NodeControl Control( BasicNode n )
	{
		return m_kCanvas.ControlManager.GetControlForNode( n );
	}

	private void Click( BasicNode n )
	{
		m_kCanvas.Drag( MouseButtons.Left, n.X + n.Width / 2, n.Y + 5, n.X + n.Width / 2, n.Y + 5 );
	}

	/// <summary>
	/// Selects a node and drags its output connector onto another node, as a user wires them.
	/// </summary>
	private void Wire( BasicNode from, BasicNode to )
	{
		Click( from );
		OutputJoint j = (OutputJoint)from.Outputs[0];
		m_kCanvas.Drag( MouseButtons.Left, j.X, j.Y, to.X + to.Width / 2, to.Y + 5 );
	}

	private static bool Linked( BasicNode from, BasicNode to )
	{
		foreach ( OutputJoint o in from.Outputs )
		{
			foreach ( InputJoint i in o )
			{
				if ( i.Owner == to )
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Presses a dialog's OK button while it is up, as the user would.
	/// </summary>
	private static void Ok( Form dlg )
	{
		dlg.Show();
		((Button)dlg.AcceptButton).PerformClick();
		dlg.Hide();
	}

	private static Statement Make( string sTemplate )
	{
		foreach ( StatementTemplate t in App.GameSchema.Actions )
		{
			if ( t.Name == sTemplate )
				return (Statement)t.CreateInstance();
		}
		foreach ( StatementTemplate t in App.GameSchema.Conditions )
		{
			if ( t.Name == sTemplate )
				return (Statement)t.CreateInstance();
		}
		return null;
	}

	/// <summary>
	/// A new page is active and starts with its root at (0, 200); a renamed page is listed
	/// under its new name; a page is deleted, but never the last one.
	/// </summary>
	public void TestPages()
	{
		Assertion.AssertEquals( m_kPage, m_kDoc.Logic.ActivePage );
		Assertion.AssertEquals( new Point( 0, 200 ), m_kPage.Root.Position );

		m_kPage.Name = "Briefing";
		ListBox kList = (ListBox)Field( Field( MainForm.theForm, "m_kPageNavigator" ), "listBoxPages" );
		Assertion.Assert( kList.Items.Contains( m_kPage ) );
		Assertion.AssertEquals( "Briefing", kList.GetItemText( m_kPage ) );

		int iCount = m_kDoc.Logic.Pages.Count;
		SLEDPage kExtra = m_kDoc.Logic.AddNewPage();
		Assertion.Assert( m_kDoc.Logic.DeletePage( kExtra ) );
		Assertion.AssertEquals( iCount, m_kDoc.Logic.Pages.Count );

		GameLogic kOnePage = new GameLogic();
		Assertion.Assert( "the last page was deleted", !kOnePage.DeletePage( kOnePage.ActivePage ) );
		Assertion.AssertEquals( 1, kOnePage.Pages.Count );
	}

	/// <summary>
	/// Nodes made from the menu land on the grid under unique names; dragging the root's
	/// connector onto one links them.
	/// </summary>
	public void TestCreateAndConnect()
	{
		BasicNode a = m_kCanvas.Create( typeof(BlockingConditionalNode), 303, 247 ).DataNode;
		BasicNode b = m_kCanvas.Create( typeof(BlockingConditionalNode), 303, 447 ).DataNode;

		Assertion.AssertEquals( a, m_kPage.Nodes[m_kPage.Nodes.IndexOfByName( a.Name )] );
		Assertion.Assert( a.Name != b.Name );
		Assertion.AssertEquals( 0, a.X % Settings.GridSize );
		Assertion.AssertEquals( 0, a.Y % Settings.GridSize );

		Wire( m_kPage.Root, a );
		Assertion.Assert( Linked( m_kPage.Root, a ) );
		Assertion.Assert( !Linked( m_kPage.Root, b ) );
	}

	/// <summary>
	/// A link that would close a loop, a node wired to itself and a root wired to anything but
	/// a blocking conditional are refused.
	/// </summary>
	public void TestRefusedConnections()
	{
		BasicNode c = m_kCanvas.Create( typeof(BlockingConditionalNode), 300, 200 ).DataNode;
		BasicNode a = m_kCanvas.Create( typeof(ActionSetNode), 600, 200 ).DataNode;
		BasicNode d = m_kCanvas.Create( typeof(TimeDelayNode), 900, 200 ).DataNode;
		Wire( c, a );
		Wire( a, d );

		Wire( d, c );
		Assertion.Assert( "a loop was closed", !Linked( d, c ) );
		Wire( c, c );
		Assertion.Assert( "a node was wired to itself", !Linked( c, c ) );
		Wire( m_kPage.Root, a );
		Assertion.Assert( "the root took an action set", !Linked( m_kPage.Root, a ) );
	}

	/// <summary>
	/// A node inserted on a line takes the line's place between both ends, and the far end
	/// moves right to make room.
	/// </summary>
	public void TestInsertOnLine()
	{
		BasicNode c = m_kCanvas.Create( typeof(BlockingConditionalNode), 300, 240 ).DataNode;
		Wire( m_kPage.Root, c );
		int iX = c.X;

		foreach ( BasicControl k in m_kCanvas.ControlManager.Controls )
		{
			if ( k is LineControl )
			{
				m_kCanvas.SelectSingleControl( k );
				break;
			}
		}
		BasicNode n = m_kCanvas.Insert( typeof(BlockingConditionalNode) ).DataNode;

		Assertion.Assert( Linked( m_kPage.Root, n ) );
		Assertion.Assert( Linked( n, c ) );
		Assertion.Assert( !Linked( m_kPage.Root, c ) );
		Assertion.AssertEquals( iX + n.Width + Settings.GridSize, c.X );
	}

	/// <summary>
	/// A clicked node shows in the Properties palette; a dragged node lands on the grid;
	/// a rectangle takes every node inside it, and Delete removes them and their lines but never
	/// the root.
	/// </summary>
	public void TestSelectMoveDelete()
	{
		BasicNode c = m_kCanvas.Create( typeof(BlockingConditionalNode), 300, 240 ).DataNode;
		BasicNode a = m_kCanvas.Create( typeof(ActionSetNode), 600, 240 ).DataNode;
		Wire( m_kPage.Root, c );
		Wire( c, a );

		Click( a );
		Assertion.AssertEquals( a, MainForm.GetEditObject() );

		int iX = a.X;
		m_kCanvas.Drag( MouseButtons.Left, a.X + 20, a.Y + 5, a.X + 20 + 2 * Settings.GridSize + 3, a.Y + 5 );
		Assertion.AssertEquals( iX + 2 * Settings.GridSize, a.X );

		m_kCanvas.Drag( MouseButtons.Left, 1, 1, 1500, 1000 );
		m_kCanvas.Key( Keys.Delete );

		Assertion.AssertEquals( 1, m_kPage.Nodes.Count );
		Assertion.Assert( m_kPage.Nodes[0] is RootNode );
		Assertion.Assert( !m_kPage.Root.HasChildren() );
	}

	/// <summary>
	/// Two wired nodes copied and pasted with the keys come back under new names and still
	/// wired to each other.
	/// </summary>
	public void TestCopyPaste()
	{
		BasicNode c = m_kCanvas.Create( typeof(BlockingConditionalNode), 300, 240 ).DataNode;
		BasicNode a = m_kCanvas.Create( typeof(ActionSetNode), 600, 240 ).DataNode;
		Wire( c, a );

		m_kCanvas.Drag( MouseButtons.Left, 200, 100, 1500, 1000 );
		m_kCanvas.Key( Keys.Control | Keys.C );
		m_kCanvas.Key( Keys.Control | Keys.V );

		Assertion.AssertEquals( 5, m_kPage.Nodes.Count );
		BasicNode c2 = m_kPage.Nodes[3];
		BasicNode a2 = m_kPage.Nodes[4];
		Assertion.Assert( c2 is BlockingConditionalNode && a2 is ActionSetNode );
		Assertion.Assert( c2.Name != c.Name && a2.Name != a.Name );
		Assertion.Assert( Linked( c2, a2 ) );
		Assertion.Assert( !Linked( c, a2 ) );
	}

	/// <summary>
	/// A middle drag scrolls the view, and each page keeps its own scroll position.
	/// </summary>
	public void TestScrollKeptPerPage()
	{
		m_kCanvas.Drag( MouseButtons.Middle, 400, 300, 300, 250 );
		Assertion.AssertEquals( 100, m_kPage.ScrollPositionX );
		Assertion.AssertEquals( 50, m_kPage.ScrollPositionY );

		int iPage = m_kDoc.Logic.ActiveIndex;
		m_kDoc.Logic.ActiveIndex = 0;
		m_kDoc.Logic.ActiveIndex = iPage;
		MainForm.theForm.LogicView.ScrollBy( 0, 0 );
		Assertion.AssertEquals( 100, m_kPage.ScrollPositionX );
	}

	/// <summary>
	/// The action set dialog adds the picked action to its node; the time delay and sequence
	/// start dialogs' OK stores the number typed.
	/// </summary>
	public void TestNodeDialogs()
	{
		ActionSetNode a = (ActionSetNode)m_kCanvas.Create( typeof(ActionSetNode), 600, 240 ).DataNode;
		Form dlg = a.GetDialog();
		Assertion.AssertEquals( MainForm.theForm.ActionSetDlg, dlg );
		dlg.Show();
		ListBox kList = (ListBox)Field( dlg, "TemplateList" );
		foreach ( StatementTemplate kTemplate in kList.Items )
		{
			if ( kTemplate.Name == "Show Message" )
				kList.SelectedItem = kTemplate;
		}
		((Button)Field( dlg, "ButtonAdd" )).PerformClick();
		((Button)dlg.AcceptButton).PerformClick();
		dlg.Hide();

		Assertion.AssertEquals( 1, a.Actions.Count );
		Assertion.AssertEquals( "Show Hello", a.Actions[0].ToString() );

		TimeDelayNode t = (TimeDelayNode)m_kCanvas.Create( typeof(TimeDelayNode), 900, 240 ).DataNode;
		foreach ( int iTyped in new int[] { 12, 7 } )
		{
			dlg = t.GetDialog();
			((NumericUpDown)Field( dlg, "DelayUpDown" )).Text = iTyped.ToString();
			Ok( dlg );
			Assertion.AssertEquals( iTyped, t.DelayLength );
		}

		SequenceStartNode s = (SequenceStartNode)m_kCanvas.Create( typeof(SequenceStartNode), 1200, 240 ).DataNode;
		dlg = s.GetDialog();
		((NumericUpDown)Field( dlg, "PriorityUpDown" )).Text = "4";
		Ok( dlg );
		Assertion.AssertEquals( 4, s.Priority );
	}

	/// <summary>
	/// Values set through the parameter dialogs show in the statement's text, also for the
	/// template-less arguments of AI state machines.
	/// </summary>
	public void TestParameterDialogs()
	{
		Statement s = Make( "Show Message" );
		Parameter p = (Parameter)s.Parameters["text"];
		Form dlg = p.GetDialog();
		((TextBox)Field( dlg, "ValueTB" )).Text = "Take off";
		Ok( dlg );
		dlg.Dispose();
		Assertion.AssertEquals( "Show Take off", s.ToString() );

		s = Make( "Start/End Cutaway" );
		dlg = ((Parameter)s.Parameters["state"]).GetDialog();
		dlg.Show();
		((ComboBox)Field( dlg, "ValueCombo" )).SelectedItem = "End";
		((Button)dlg.AcceptButton).PerformClick();
		dlg.Dispose();
		Assertion.Assert( s.ToString(), s.ToString().StartsWith( "End cutaway" ) );

		NumericParameter kArg = new NumericParameter( 100 );
		dlg = kArg.GetDialog();
		((TextBox)Field( dlg, "ValueTB" )).Text = "250";
		Ok( dlg );
		dlg.Dispose();
		Assertion.AssertEquals( 250.0f, kArg.Value );
	}

	/// <summary>
	/// The Set AI dialog offers the mission AI file's machines for the target's category,
	/// each argument typed after its declaration and defaulted from the state it targets.
	/// </summary>
	public void TestAIArguments()
	{
		m_kDoc.MissionProperties.AIFiles.Add( "AI/States.xml" );
		GartaRa.Tools.SLED.Tesla.AI.StateMachineCollection kMachines = GartaRa.Tools.SLED.Tesla.AI.AIUtils.GetAvailableStateMachines( m_kDoc, "Plane" );
		m_kDoc.MissionProperties.AIFiles.Remove( "AI/States.xml" );

		Assertion.Assert( kMachines["Attack"].ArgList["target"].Parameter is ObjectParameter );
		Assertion.AssertEquals( "100", kMachines["Patrol"].ArgList["speed"].Parameter.ToString() );
	}

	/// <summary>
	/// The radio chatter editor, chosen by the schema's game-specific type, offers the global
	/// string table's keys and stores the ones added.
	/// </summary>
	public void TestRadioChatter()
	{
		Statement s = Make( "Radio Chatter" );
		Form dlg = ((Parameter)s.Parameters["chatter"]).GetDialog();
		dlg.Show();
		((Button)Field( dlg, "buttonAdd" )).PerformClick();
		((Button)dlg.AcceptButton).PerformClick();
		dlg.Dispose();
		Assertion.AssertEquals( "Play radio chatter [Chatter_BanditsSpotted]", s.ToString() );
	}

	/// <summary>
	/// A condition left undefined fails validation with an error on its node, and the Debug
	/// Task List's jump selects that node, which stays put when the mouse comes back.
	/// </summary>
	public void TestValidationFindsNode()
	{
		BlockingConditionalNode c = (BlockingConditionalNode)m_kCanvas.Create( typeof(BlockingConditionalNode), 300, 240 ).DataNode;
		Wire( m_kPage.Root, c );
		c.Conditions.Add( (Condition)Make( "Variable Equals" ) );

		Assertion.Assert( !m_kDoc.Logic.Validate() );
		bool bFound = false;
		for ( int i = 0; i < m_kDoc.Logic.ErrorList.Count; i++ )
		{
			bFound |= m_kDoc.Logic.ErrorList[i] != null && m_kDoc.Logic.ErrorList[i].Node == c;
		}
		Assertion.Assert( bFound );

		MainForm.theForm.LogicView.SelectNode( c );
		Assertion.AssertEquals( c, MainForm.GetEditObject() );
		Point p = c.Position;
		m_kCanvas.Hover( 10, 10 );
		m_kCanvas.SelectSingleControl( Control( c ) );
		m_kCanvas.Hover( 500, 700 );
		Assertion.AssertEquals( p, c.Position );
		c.Conditions.Clear();
	}

	/// <summary>
	/// Sequence and cutaway states follow the lines and actions: an open sequence or cutaway is
	/// invalid until its end is wired or set, and again once the end is deleted.
	/// </summary>
	public void TestSequenceAndCutawayStates()
	{
		BasicNode c = m_kCanvas.Create( typeof(BlockingConditionalNode), 300, 240 ).DataNode;
		BasicNode s = m_kCanvas.Create( typeof(SequenceStartNode), 600, 240 ).DataNode;
		ActionSetNode a = (ActionSetNode)m_kCanvas.Create( typeof(ActionSetNode), 800, 240 ).DataNode;
		BasicNode e = m_kCanvas.Create( typeof(SequenceEndNode), 1100, 240 ).DataNode;
		Wire( m_kPage.Root, c );
		Wire( c, s );
		Wire( s, a );
		Assertion.AssertEquals( BasicNode.SequenceStates.InvalidSequence, a.SequenceState );
		Wire( a, e );
		Assertion.AssertEquals( BasicNode.SequenceStates.ValidSequence, a.SequenceState );
		Click( e );
		m_kCanvas.Key( Keys.Delete );
		Assertion.AssertEquals( BasicNode.SequenceStates.InvalidSequence, a.SequenceState );

		ActionSetNode a2 = (ActionSetNode)m_kCanvas.Create( typeof(ActionSetNode), 1100, 240 ).DataNode;
		a.Actions.Add( Make( "Start/End Cutaway" ) );
		Wire( a, a2 );
		Assertion.AssertEquals( BasicNode.CutawayStates.InvalidCutaway, a2.CutawayState );
		Statement kEnd = Make( "Start/End Cutaway" );
		((EnumerationParameter)kEnd.Parameters["state"]).Value = "End";
		a2.Actions.Add( kEnd );
		Ok( a2.GetDialog() );
		Assertion.AssertEquals( BasicNode.CutawayStates.ValidCutaway, a2.CutawayState );
	}

	/// <summary>
	/// Lets the messages and timers of the shown windows run for a second, as while the mouse rests.
	/// </summary>
	private static void Rest()
	{
		for ( int i = 0; i < 20; i++ )
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep( 50 );
		}
	}

	/// <summary>
	/// On a shown canvas, a node's tip pops up once the mouse rests on the node while Tool
	/// Tips On is checked; never while it is not, nor after the mouse has only passed over it.
	/// </summary>
	public void TestNodeToolTipOnHover()
	{
		BasicNode n = m_kCanvas.Create( typeof(GateNode), 60, 60 ).DataNode;
		int iShown = 0;
		((ToolTip)Field( Control( n ), "m_kTip" )).Popup += delegate( object sender, PopupEventArgs e ) { iShown += e.Cancel ? 0 : 1; };
		bool bToolTips;
		Preferences.Retrieve( "ToolTipsOn", out bToolTips, true );
		Form f = new Form();
		f.Controls.Add( m_kCanvas );
		f.Show();
		Cursor.Position = m_kCanvas.PointToScreen( new Point( 10, 10 ) );
		Rest();
		Preferences.Store( "ToolTipsOn", true );
		m_kCanvas.Hover( n.X + 5, n.Y + 5 );
		m_kCanvas.Hover( 10, 10 );
		m_kCanvas.Hover( 12, 12 );
		Rest();
		int iPassedOver = iShown;
		foreach ( bool bOn in new bool[] { true, false } )
		{
			Preferences.Store( "ToolTipsOn", bOn );
			m_kCanvas.Hover( n.X + 5, n.Y + 5 );
			Rest();
			m_kCanvas.Hover( 10, 10 );
		}
		Preferences.Store( "ToolTipsOn", bToolTips );
		f.Controls.Remove( m_kCanvas );
		f.Dispose();
		Assertion.AssertEquals( 0, iPassedOver );
		Assertion.AssertEquals( 1, iShown );
	}
}
}
