using NUnit.Framework;

using GartaRa.Common;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Diagnostics;

namespace GartaRa.Tools.SLED.Data.Test
{
	/// <summary>
	/// Logic pages: validation of sequences, renaming, and the error list the Debug Task List
	/// reads.
	/// </summary>
	public class SLEDPageTest : TestCase
	{
		GameLogic m_Logic = null;

		public SLEDPageTest( string name ) : base( name )
		{
		}

		protected override void SetUp()
		{
			m_Logic = new GameLogic();
		}

		public static ITest Suite
		{
			get
			{
				TestSuite suite = new TestSuite();
				suite.AddTestSuite( typeof( SLEDPageTest ) );
				return suite;
			}
		}

		/// <summary>
		/// A sequence start with no matching end fails validation with an error on that node;
		/// adding the end makes the page valid.
		/// </summary>
		public void TestSequenceMustBeClosed()
		{
			SLEDPage page = m_Logic.ActivePage;
			BasicNode condition = m_Logic.CreateBasicNode( typeof( BlockingConditionalNode ) );
			BasicNode start = m_Logic.CreateBasicNode( typeof( SequenceStartNode ) );
			BasicNode action = m_Logic.CreateBasicNode( typeof( ActionSetNode ) );
			page.Nodes.Add( condition );
			page.Nodes.Add( start );
			page.Nodes.Add( action );
			page.Root.Outputs[0].Add( condition.Input );
			condition.Outputs[0].Add( start.Input );
			start.Outputs[0].Add( action.Input );

			Assertion.Assert( "an open sequence passed", !page.Validate() );
			Assertion.AssertEquals( start, page.ErrorList[0].Node );

			BasicNode end = m_Logic.CreateBasicNode( typeof( SequenceEndNode ) );
			page.Nodes.Add( end );
			action.Outputs[0].Add( end.Input );

			Assertion.Assert( "a closed sequence failed", page.Validate() );
			Assertion.AssertEquals( 0, page.ErrorList.Count );
		}

		/// <summary>
		/// Renaming a page is reported by the page collection, which the page list listens to.
		/// </summary>
		public void TestRenameRaisesItemNameChanged()
		{
			string oldName = null;
			m_Logic.Pages.ItemNameChanged += delegate( object sender, NameChangeEventArgs e ) { oldName = e.OldName; };

			m_Logic.ActivePage.Name = "Intro";

			Assertion.AssertEquals( "Page1", oldName );
		}

		/// <summary>
		/// An error that belongs to no node reads as null, so the Debug Task List can skip it.
		/// </summary>
		public void TestErrorWithoutNodeReadsAsNull()
		{
			NodeErrorCollection errors = new NodeErrorCollection();
			((ErrorList)errors).Add( new Error( "Mission has no player", Error.SeverityType.B_Critical ) );

			Assertion.AssertNull( errors[0] );
		}
	}
}
