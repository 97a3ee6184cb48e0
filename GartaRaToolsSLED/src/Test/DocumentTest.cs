using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Common.Asset;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// The File menu's jobs through the calls MainForm makes: its LoadDocument, DestroyDocument and
/// SaveDocument, SLEDDoc's Serialize and Unserialize and the bundle code. Files are written to a
/// folder under SLED's home that TearDown removes; tests that replace the open document leave a
/// new empty one open, as the test program does.
/// </summary>
public class DocumentTest : TestCase
{
	private string m_sFolder;
	private string m_sTemplate;

	public DocumentTest( String name ) : base( name ) {}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(DocumentTest) );
			return suite;
		}
	}

	protected override void SetUp()
	{
		m_sFolder = App.TeslaDir + "DocTest/";
		Directory.CreateDirectory( m_sFolder );
		m_sTemplate = App.TeslaDir + "Custom/Templates/BasicMission.tld";
	}

	protected override void TearDown()
	{
		Settings.AdvancedMode = true;
		Settings.OpenFromTemplate = false;
		MainForm.theForm.MissionPropertiesDlg.EditObject = null;
		Directory.Delete( m_sFolder, true );
	}

	private static object Call( string sMethod, params object[] kArgs )
	{
		return TestHelpers.Call( MainForm.theForm, sMethod, kArgs );
	}

	/// <summary>
	/// Closes the open document as the File menu does; touch mode skips the save prompt.
	/// </summary>
	private static void CloseActive()
	{
		MainForm.theForm.Touch = true;
		try
		{
			Call( "DestroyDocument", MainForm.ActiveSLEDDoc );
		}
		finally
		{
			MainForm.theForm.Touch = false;
		}
	}

	/// <summary>
	/// Replaces the open document with an empty one through File > New in advanced mode.
	/// </summary>
	private static void NewEmpty()
	{
		Settings.AdvancedMode = true;
		Settings.OpenFromTemplate = false;
		MainForm.theForm.Touch = true;
		try
		{
			TestHelpers.ClickMenu( MainForm.theForm, "menuFileNew" );
		}
		finally
		{
			MainForm.theForm.Touch = false;
		}
	}

	/// <summary>
	/// Runs the call with a timer whose ticks answer the windows it shows.
	/// </summary>
	private static void Ticking( EventHandler kTick, MethodInvoker kCall )
	{
		Timer kTimer = new Timer();
		kTimer.Interval = 50;
		kTimer.Tick += kTick;
		kTimer.Start();
		try
		{
			kCall();
		}
		finally
		{
			kTimer.Stop();
			kTimer.Dispose();
		}
	}

	/// <summary>
	/// Runs the call, closing each message box it shows; returns how many it showed.
	/// </summary>
	private static int Dismissing( MethodInvoker kCall )
	{
		int iShown = 0;
		Ticking( delegate
		{
			foreach ( Form f in Application.OpenForms )
			{
				if ( f.GetType().Name == "MessageBoxForm" )
				{
					iShown++;
					f.Close();
					break;
				}
			}
		}, kCall );
		return iShown;
	}

	/// <summary>
	/// Runs the call, typing the file name into the file dialog it shows and clicking Save once.
	/// </summary>
	private static void Answering( string sFile, MethodInvoker kCall )
	{
		bool bAnswered = false;
		Ticking( delegate
		{
			foreach ( Form f in Application.OpenForms )
			{
				if ( bAnswered || f.GetType().Name != "DialogForm" )
					continue;
				bAnswered = true;
				foreach ( Control c in f.Controls )
				{
					if ( c is ComboBox && c.Text == "" )
						c.Text = sFile;
				}
				foreach ( Control c in f.Controls )
				{
					if ( c is Button && c.Text == "Save" )
						((Button)c).PerformClick();
				}
				break;
			}
		}, kCall );
	}

	/// <summary>
	/// Opens a bundle as plain-mode File > Open does: load, join the mission properties dialog,
	/// delete the extracted members.
	/// </summary>
	private static SLEDDoc OpenBundle( string sFile )
	{
		SLEDDoc kDoc = new SLEDDoc();
		kDoc.Filename = sFile;
		kDoc.Unserialize( sFile );
		MainForm.theForm.MissionPropertiesDlg.EditObject = kDoc;
		return kDoc;
	}

	private static bool MembersExtracted( string sBase )
	{
		foreach ( string sExt in new string[] { ".mix", ".mhx", ".tgl", "_desc.tgl", ".xml" } )
		{
			if ( !File.Exists( sBase + sExt ) )
			{
				return false;
			}
		}
		return true;
	}

	private static GameObject Create( SLEDDoc kDoc, string sName, string sType )
	{
		return kDoc.World.CreateObject( sName, App.GameSchema.GetObjectTypeByName( sType ), new Vector3D( 100.0f, 0.0f, 200.0f ) );
	}

	/// <summary>
	/// An advanced-mode save writes the .mix and .mhx, and every section comes back.
	/// </summary>
	public void TestMixKeepsEverySection()
	{
		SLEDDoc doc = new SLEDDoc();
		SLEDDoc read = new SLEDDoc();
		try
		{
			GameObject plane = Create( doc, "Lead", "P40" );
			GameObject hangar = Create( doc, "Hangar", "Hangar" );
			doc.Variables.Add( new Variable( "score", "" ) );
			Goal goal = new Goal();
			goal.Name = "Win";
			doc.Goals.Add( goal );
			doc.Groups.CreateNewGroup( "Flight" ).Add( plane );
			TargetGroup tg = new TargetGroup();
			tg.Name = "Targets";
			tg.Add( new TargetGroupEntry( hangar, 1 ) );
			doc.TargetGroups.Add( tg );
			Airfield af = new Airfield();
			af.Name = "Home";
			af.BoundObject = hangar;
			doc.Airfields.Add( af );
			doc.MissionProperties.Player1 = plane;
			doc.MissionProperties.Hour = "06";
			BlockingConditionalNode node = (BlockingConditionalNode)doc.Logic.CreateBasicNode( typeof(BlockingConditionalNode) );
			doc.Logic.ActivePage.Nodes.Add( node );
			doc.Logic.ActivePage.Root.Outputs[0].Add( node.Input );

			string file = m_sFolder + "Mission.mix";
			Assertion.Assert( doc.Serialize( file ) );
			Assertion.Assert( File.Exists( m_sFolder + "Mission.mhx" ) );
			read.Unserialize( file );

			Assertion.AssertEquals( 0, App.ErrorLog.Count );
			Assertion.AssertEquals( 2, read.World.Objects.Count );
			Assertion.AssertEquals( "score", read.Variables[0].Name );
			Assertion.AssertEquals( "Win", read.Goals[0].Name );
			Assertion.AssertEquals( 1, read.Groups["Flight"].Count );
			Assertion.AssertEquals( 1, read.TargetGroups["Targets"].Count );
			Assertion.AssertEquals( "Hangar", read.Airfields["Home"].BoundObject.Name );
			Assertion.AssertEquals( "Lead", read.MissionProperties.Player1.Name );
			Assertion.AssertEquals( "06", read.MissionProperties.Hour );
			Assertion.AssertEquals( 1, read.Logic.Pages[0].Root.Outputs[0].Length );
		}
		finally
		{
			doc.World.Cleanup();
			read.World.Cleanup();
		}
	}

	/// <summary>
	/// A plain-mode bundle made from the template, copied under another name, reopened and
	/// saved in place, keeps all five members under the copy's name, its objects and its strings,
	/// and names the copy's .tgl as its TGL file.
	/// </summary>
	public void TestBundleKeepsItsMembers()
	{
		string bundle = m_sFolder + "Strike.sld";
		string copy = m_sFolder + "Copy.sld";
		Settings.AdvancedMode = false;
		Settings.OpenFromTemplate = true;
		SLEDDoc doc = OpenBundle( m_sTemplate );
		doc.RemoveSLDFiles();
		Assertion.Assert( doc.Serialize( bundle ) );
		Settings.OpenFromTemplate = false;
		doc.RemoveSLDFiles();
		doc.World.Cleanup();
		File.Copy( bundle, copy );

		SLEDDoc again = OpenBundle( copy );
		Assertion.Assert( MembersExtracted( "Strike" ) );
		again.RemoveSLDFiles();
		Assertion.Assert( again.Serialize( copy ) );
		again.RemoveSLDFiles();
		again.World.Cleanup();

		SLEDDoc third = OpenBundle( copy );
		try
		{
			Assertion.Assert( MembersExtracted( "Copy" ) );
			Assertion.AssertEquals( 0, App.ErrorLog.Count );
			Assertion.AssertEquals( 8, third.World.Objects.Count );
			Assertion.AssertEquals( "Convoy Strike", third.MissionProperties.TGLDatabase.GetItem( "MissionName" ).Value );
			Assertion.AssertEquals( @"Custom\Copy.tgl", third.MissionProperties.GetFirstTGL() );
		}
		finally
		{
			third.RemoveSLDFiles();
			third.World.Cleanup();
		}
	}

	/// <summary>
	/// A plain save of an old bundle, with no strings and so no .tgl member to pack, fails and
	/// leaves the bundle as it was.
	/// </summary>
	public void TestBundleKeptWhenMemberMissing()
	{
		string bundle = m_sFolder + "Old.sld";
		Settings.AdvancedMode = false;
		Settings.OpenFromTemplate = true;
		SLEDDoc doc = OpenBundle( m_sTemplate );
		doc.RemoveSLDFiles();
		Assertion.Assert( doc.Serialize( bundle ) );
		Settings.OpenFromTemplate = false;
		doc.RemoveSLDFiles();
		doc.World.Cleanup();

		SLEDDoc again = OpenBundle( bundle );
		again.MissionProperties.TGLDatabase = null;
		File.Delete( "Old.tgl" );
		Assertion.Assert( !again.Serialize( bundle ) );
		again.RemoveSLDFiles();
		again.World.Cleanup();

		SLEDDoc third = OpenBundle( bundle );
		try
		{
			Assertion.AssertEquals( 8, third.World.Objects.Count );
		}
		finally
		{
			third.RemoveSLDFiles();
			third.World.Cleanup();
		}
	}

	/// <summary>
	/// File > New in plain mode opens the shipped template with no file name; closing it
	/// removes the files extracted from the bundle.
	/// </summary>
	public void TestTemplateOpensWithoutName()
	{
		Settings.AdvancedMode = false;
		CloseActive();
		try
		{
			Settings.OpenFromTemplate = true;
			Assertion.Assert( (bool)Call( "LoadDocument", m_sTemplate ) );
			SLEDDoc doc = MainForm.ActiveSLEDDoc;
			// Mono appends the maximized child's title to the main window's.
			Assertion.Assert( MainForm.theForm.Text.StartsWith( "GartaRa SLED" ) );
			Assertion.Assert( MainForm.theForm.Text.IndexOf( "BasicMission" ) < 0 );
			Assertion.AssertEquals( 8, doc.World.Objects.Count );
			Assertion.AssertEquals( 2, doc.Goals.Count );
			// Each goal is named by a key of the template's own strings.
			foreach ( Goal goal in doc.Goals )
				Assertion.AssertNotNull( goal.Name, doc.MissionProperties.TGLDatabase.GetItem( goal.Name ) );
			Assertion.AssertEquals( 5, doc.Logic.Pages[0].Nodes.Count );
			Assertion.Assert( File.Exists( "BasicMission.mix" ) );
			CloseActive();
			Assertion.Assert( !File.Exists( "BasicMission.mix" ) );
		}
		finally
		{
			NewEmpty();
		}
	}

	/// <summary>
	/// Advanced Save As .sld converts the mission into a bundle; the document goes on saving
	/// as the .mix it was, and the bundle stays a zip.
	/// </summary>
	public void TestSaveAsBundleGoesOnAsMix()
	{
		string file = m_sFolder + "Convert.mix";
		string bundle = m_sFolder + "Convert.sld";
		SLEDDoc doc = MainForm.ActiveSLEDDoc;
		try
		{
			doc.MissionProperties.Player1 = Create( doc, "Lead", "P40" );
			doc.Filename = file;
			Answering( bundle, delegate { TestHelpers.ClickMenu( MainForm.theForm, "menuFileSaveAs" ); } );
			Call( "SaveDocument" );
			Assertion.AssertEquals( file, doc.Filename );
			Assertion.Assert( File.Exists( file ) );
			using ( FileStream fs = File.OpenRead( bundle ) )
				Assertion.AssertEquals( (int)'P', fs.ReadByte() );
		}
		finally
		{
			doc.RemoveSLDFiles();
			CloseActive();
			NewEmpty();
		}
	}

	/// <summary>
	/// Touch mode's re-save of the file opened at start leaves a file that loads.
	/// </summary>
	public void TestTouchLeavesLoadableFile()
	{
		string file = m_sFolder + "Touch.mix";
		SLEDDoc doc = new SLEDDoc();
		Create( doc, "Lead", "P40" );
		doc.Serialize( file );
		doc.World.Cleanup();
		CloseActive();
		SLEDDoc read = new SLEDDoc();
		try
		{
			Assertion.Assert( (bool)Call( "LoadDocument", file ) );
			MainForm.ActiveSLEDView.Document.Serialize( MainForm.ActiveSLEDView.Document.Filename );
			read.Unserialize( file );
			Assertion.AssertEquals( 0, App.ErrorLog.Count );
			Assertion.AssertNotNull( read.World.GetObject( "Lead" ) );
		}
		finally
		{
			read.World.Cleanup();
			CloseActive();
			NewEmpty();
		}
	}

	/// <summary>
	/// A mission's strings in a version 1.0 .tgl, as the shipped Global.tgl that old missions get
	/// as their bundle's strings, load back after a save writes them.
	/// </summary>
	public void TestOldTGLSavesLoadable()
	{
		string sTGL = m_sFolder + "Old.tgl";
		File.Copy( App.TeslaDir + "Missions/Global.tgl", sTGL );
		LocalizationDatabase db = LocalizationDatabase.Create( sTGL );
		db.Save( false );
		LocalizationDatabase read = LocalizationDatabase.Create( sTGL );
		Assertion.AssertEquals( 3, read.Items.Count );
		Assertion.AssertEquals( db.Items[2].Value, read.GetItem( db.Items[2].Key ).Value );
	}

	/// <summary>
	/// Each mode opens only its own kinds of file: the rest are refused with a message and the
	/// open document stays.
	/// </summary>
	public void TestWrongExtensionRefused()
	{
		SLEDDoc open = MainForm.ActiveSLEDDoc;
		bool bLoaded = true;
		Assertion.AssertEquals( 1, Dismissing( delegate { bLoaded = (bool)Call( "LoadDocument", m_sTemplate ); } ) );
		Assertion.Assert( !bLoaded );
		Settings.AdvancedMode = false;
		Assertion.AssertEquals( 1, Dismissing( delegate { bLoaded = (bool)Call( "LoadDocument", m_sFolder + "Mission.mix" ); } ) );
		Assertion.Assert( !bLoaded );
		Assertion.Assert( open == MainForm.ActiveSLEDDoc );
	}

	/// <summary>
	/// A section missing from a .mix is reported in the loading report, and the others load.
	/// </summary>
	public void TestMissingSectionReported()
	{
		string file = m_sFolder + "Old.mix";
		SLEDDoc doc = new SLEDDoc();
		Create( doc, "Lead", "P40" );
		doc.Serialize( file );
		doc.World.Cleanup();
		XmlDocument x = new XmlDocument();
		x.Load( file );
		x.DocumentElement.RemoveChild( x.DocumentElement.SelectSingleNode( "targetgroups" ) );
		x.Save( file );

		SLEDDoc read = new SLEDDoc();
		try
		{
			Assertion.AssertEquals( 1, Dismissing( delegate { read.Unserialize( file ); } ) );
			Assertion.AssertEquals( 1, App.ErrorLog.Count );
			foreach ( GartaRa.Tools.SLED.Diagnostics.Error error in App.ErrorLog )
			{
				Assertion.Assert( error.ToString().IndexOf( "targetgroups" ) >= 0 );
			}
			Assertion.AssertNotNull( read.World.GetObject( "Lead" ) );
		}
		finally
		{
			read.World.Cleanup();
		}
	}

	/// <summary>
	/// A save whose logic fails validation lists the errors and writes nothing, and a close
	/// whose save prompt is answered Yes keeps the document.
	/// </summary>
	public void TestInvalidLogicWritesNothing()
	{
		SLEDDoc doc = MainForm.ActiveSLEDDoc;
		string file = m_sFolder + "Invalid.mix";
		try
		{
			BlockingConditionalNode node = (BlockingConditionalNode)doc.Logic.CreateBasicNode( typeof(BlockingConditionalNode) );
			node.Conditions.Add( (Condition)App.GameSchema.Conditions["Object Destroyed"].CreateInstance() );
			doc.Logic.ActivePage.Nodes.Add( node );
			doc.Logic.ActivePage.Root.Outputs[0].Add( node.Input );
			doc.Filename = file;

			Assertion.AssertEquals( 1, Dismissing( delegate { Call( "SaveDocument" ); } ) );
			Assertion.Assert( doc.Logic.ErrorList.Count > 0 );
			Assertion.Assert( !File.Exists( file ) );
			Assertion.Assert( !File.Exists( m_sFolder + "Invalid.mhx" ) );

			// Yes at the close prompt runs the same failing save, so the document stays open.
			bool bClosed = true;
			Ticking( delegate
			{
				foreach ( Form f in Application.OpenForms )
				{
					if ( f.GetType().Name != "MessageBoxForm" )
						continue;
					foreach ( Control c in f.Controls )
					{
						if ( c is Button && c.Text == "Yes" )
							((Button)c).PerformClick();
					}
					f.Close();
					break;
				}
			}, delegate { bClosed = (bool)Call( "DestroyDocument", doc ); } );
			Assertion.Assert( !bClosed );
			Assertion.Assert( doc == MainForm.ActiveSLEDDoc );
		}
		finally
		{
			CloseActive();
			NewEmpty();
		}
	}
}
}
