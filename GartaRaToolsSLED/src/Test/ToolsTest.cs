using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using NUnit.Framework;

using Belief.Math3D;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Dialogs.Logic;
using static GartaRa.Tools.SLED.Test.TestHelpers;

namespace GartaRa.Tools.SLED.Test
{
/// <summary>
/// The Tools, Help, Windows and Palettes menus: each job is started from its menu item, as the
/// user does, on the document the test harness opened. Modal dialogs are worked while they are
/// up, from a timer. Files go to a folder of the run folder that is removed again.
/// </summary>
public class ToolsTest : TestCase
{
	private delegate void DialogSteps( Form dlg );

	private string m_sFolder;

	public ToolsTest( String name ) : base( name ) {}

	protected override void SetUp()
	{
		m_sFolder = App.TeslaDir + "ToolsTest/";
		Directory.CreateDirectory( m_sFolder );
	}

	protected override void TearDown()
	{
		Directory.Delete( m_sFolder, true );
	}

	public static ITest Suite
	{
		get
		{
			TestSuite suite = new TestSuite();
			suite.AddTestSuite( typeof(ToolsTest) );
			return suite;
		}
	}

	private static void Click( string sMenuItem )
	{
		ClickMenu( MainForm.theForm, sMenuItem );
	}

	/// <summary>
	/// Clicks the menu item and, while the dialog it opens is up, runs the steps and then closes
	/// it if they did not. Returns whether the dialog came up.
	/// </summary>
	private static bool WhileUp( string sMenuItem, Type kDialog, DialogSteps kSteps )
	{
		bool bShown = false;
		Exception kFailure = null;
		Timer kTimer = new Timer();
		kTimer.Interval = 50;
		kTimer.Tick += delegate
		{
			Form kDlg = null;
			foreach ( Form f in Application.OpenForms )
			{
				if ( f.GetType() == kDialog && f.Visible )
					kDlg = f;
			}
			if ( kDlg == null )
				return;
			kTimer.Stop();
			bShown = true;
			try
			{
				kSteps( kDlg );
			}
			catch ( Exception e )
			{
				kFailure = e;
			}
			if ( kDlg.Visible )
				kDlg.Close();
		};
		kTimer.Start();
		try
		{
			Click( sMenuItem );
		}
		finally
		{
			kTimer.Stop();
			kTimer.Dispose();
		}
		if ( kFailure != null )
			throw kFailure;
		return bShown;
	}

	private static void AddLocal( Form dlg, string sName, string sDescription )
	{
		((TextBox)Field( dlg, "LocalVarNameBox" )).Text = sName;
		((TextBox)Field( dlg, "LocalVarDescBox" )).Text = sDescription;
		((Button)Field( dlg, "buttonAddLocal" )).PerformClick();
	}

	private static void RemoveLocal( string sName )
	{
		VariableCollection kVariables = MainForm.ActiveSLEDDoc.Variables;
		while ( kVariables.IndexOfByName( sName ) >= 0 )
			kVariables.RemoveAt( kVariables.IndexOfByName( sName ) );
	}

	private static XmlNodeList Saved( string sFile, string sPath )
	{
		XmlDocument x = new XmlDocument();
		x.Load( sFile );
		return x.SelectNodes( sPath );
	}

	/// <summary>
	/// A local variable added in Tools > Variables is saved with the document. Its value, saved
	/// under a culture that writes decimal commas, reads back the same under another.
	/// </summary>
	public void TestLocalVariableSavedWithDocument()
	{
		SLEDDoc readDoc = new SLEDDoc();
		try
		{
			Assertion.Assert( WhileUp( "menuToolsVariables", typeof(VariablesDlg), delegate( Form dlg )
			{
				AddLocal( dlg, "ToolsTestVar", "counts the bridges" );
			} ) );

			MainForm.ActiveSLEDDoc.Serialize( m_sFolder + "Vars.mix" );
			readDoc.Unserialize( m_sFolder + "Vars.mix" );
			int i = readDoc.Variables.IndexOfByName( "ToolsTestVar" );
			Assertion.Assert( i >= 0 );
			Assertion.AssertEquals( "counts the bridges", readDoc.Variables[i].Description );
		}
		finally
		{
			readDoc.World.Cleanup();
			RemoveLocal( "ToolsTestVar" );
		}

		XmlDocument x = new XmlDocument();
		x.LoadXml( "<Variable/>" );
		Variable kSaved = new Variable( "ratio", "" );
		kSaved.Value = 1.5f;
		CultureInfo kCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
		try
		{
			System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo( "de-DE" );
			kSaved.Serialize( x.DocumentElement );
		}
		finally
		{
			System.Threading.Thread.CurrentThread.CurrentCulture = kCulture;
		}
		Variable kRead = new Variable();
		kRead.Unserialize( x.DocumentElement );
		Assertion.AssertEquals( 1.5f, kRead.Value );
	}

	/// <summary>
	/// Adding under a name in use updates that variable instead of adding a second; an empty
	/// name adds nothing.
	/// </summary>
	public void TestAddLocalUnderUsedNameOrNoName()
	{
		VariableCollection kVariables = MainForm.ActiveSLEDDoc.Variables;
		int iCount = kVariables.Count;
		try
		{
			WhileUp( "menuToolsVariables", typeof(VariablesDlg), delegate( Form dlg )
			{
				AddLocal( dlg, "ToolsTestVar", "first" );
				AddLocal( dlg, "ToolsTestVar", "second" );
				AddLocal( dlg, "", "nameless" );
			} );

			Assertion.AssertEquals( iCount + 1, kVariables.Count );
			Assertion.AssertEquals( "second", kVariables[kVariables.IndexOfByName( "ToolsTestVar" )].Description );
		}
		finally
		{
			RemoveLocal( "ToolsTestVar" );
		}
	}

	/// <summary>
	/// A global variable renamed in Tools > Variables is written to Missions/MissVars.xml.
	/// </summary>
	public void TestGlobalVariableRenamedInMissVars()
	{
		Variable kGlobal = App.GlobalVariables[1];
		string sName = kGlobal.Name;
		string sDescription = kGlobal.Description;
		try
		{
			WhileUp( "menuToolsVariables", typeof(VariablesDlg), delegate( Form dlg )
			{
				((TabControl)Field( dlg, "tabVariables" )).SelectedIndex = 1;
				((TextBox)Field( dlg, "GlobalVarIdxBox" )).Text = "1";
				((TextBox)Field( dlg, "GlobalVarNameBox" )).Text = "BridgesLeft";
				((TextBox)Field( dlg, "GlobalVarDescBox" )).Text = "bridges still standing";
				((Button)Field( dlg, "buttonUpdateGlobal" )).PerformClick();
			} );

			GlobalVarCollection kRead = new GlobalVarCollection();
			kRead.Load();
			Assertion.AssertEquals( "BridgesLeft", kRead[1].Name );
			Assertion.AssertEquals( "bridges still standing", kRead[1].Description );
		}
		finally
		{
			kGlobal.Name = sName;
			kGlobal.Description = sDescription;
			App.GlobalVariables.Save();
		}
	}

	/// <summary>
	/// Goals moved up in Tools > Goals are saved in that order in the .mix and the .mhx.
	/// </summary>
	public void TestGoalsReorderedInMixAndMhx()
	{
		GoalCollection kGoals = MainForm.ActiveSLEDDoc.Goals;
		Goal kFirst = new Goal();
		kFirst.Name = "GoalDestroyBridge";
		Goal kSecond = new Goal();
		kSecond.Name = "GoalReturn";
		kGoals.Add( kFirst );
		kGoals.Add( kSecond );
		try
		{
			Assertion.Assert( WhileUp( "menuToolsGoals", typeof(GoalsDlg), delegate( Form dlg )
			{
				ListView kList = (ListView)Field( dlg, "GoalsList" );
				kList.Items[kGoals.IndexOf( kSecond )].Selected = true;
				((Button)Field( dlg, "buttonMoveUp" )).PerformClick();
			} ) );

			MainForm.ActiveSLEDDoc.Serialize( m_sFolder + "Goals.mix" );
			foreach ( string sFile in new string[] { "Goals.mix", "Goals.mhx" } )
			{
				XmlNodeList kNames = Saved( m_sFolder + sFile, "//goals/goal/name" );
				Assertion.AssertEquals( sFile, 2, kNames.Count );
				Assertion.AssertEquals( sFile, "GoalReturn", kNames[0].InnerText );
				Assertion.AssertEquals( sFile, "GoalDestroyBridge", kNames[1].InnerText );
			}
		}
		finally
		{
			kGoals.Remove( kFirst );
			kGoals.Remove( kSecond );
		}
	}

	/// <summary>
	/// Goals and Mission Properties need a document; Variables opens without one, with the
	/// local variables out of reach.
	/// </summary>
	public void TestToolsWithoutDocument()
	{
		MainForm.theForm.Touch = true;
		try
		{
			Call( MainForm.theForm, "DestroyDocument", MainForm.ActiveSLEDDoc );
			Assertion.AssertNull( MainForm.ActiveSLEDDoc );

			Assertion.Assert( !WhileUp( "menuToolsGoals", typeof(GoalsDlg), delegate( Form dlg ) {} ) );
			Assertion.Assert( !WhileUp( "menuToolsMissionProperties", typeof(MissionPropertiesDlg), delegate( Form dlg ) {} ) );
			bool bAddEnabled = true;
			Assertion.Assert( WhileUp( "menuToolsVariables", typeof(VariablesDlg), delegate( Form dlg )
			{
				bAddEnabled = ((Button)Field( dlg, "buttonAddLocal" )).Enabled;
			} ) );
			Assertion.Assert( !bAddEnabled );
		}
		finally
		{
			Click( "menuFileNew" );
			MainForm.theForm.Touch = false;
		}
	}

	/// <summary>
	/// The player, wingman state, time and music set in Tools > Mission Properties are saved
	/// and read back; removing the player's object clears the player.
	/// </summary>
	public void TestMissionPropertiesEditedAndReloaded()
	{
		SLEDDoc doc = MainForm.ActiveSLEDDoc;
		GameObject kPlane = doc.World.CreateObject( "Lead", App.GameSchema.GetObjectTypeByName( "P40" ), Vector3D.CreateVector3D( 0.0f, 0.0f, 0.0f ) );
		SLEDDoc readDoc = new SLEDDoc();
		try
		{
			Assertion.Assert( WhileUp( "menuToolsMissionProperties", typeof(MissionPropertiesDlg), delegate( Form dlg )
			{
				((ComboBox)Field( dlg, "Player1CB" )).SelectedItem = kPlane;
				((TextBox)Field( dlg, "Wingman1TB" )).Text = "Attack";
				// The hour and team 1's insignia are typed, not stepped.
				((NumericUpDown)Field( dlg, "HourUD" )).Text = "5";
				((NumericUpDown[])Field( dlg, "m_kInsigniaUD" ))[0].Text = "3";
				((ComboBox)Field( dlg, "MusicCB" )).SelectedItem = "Battle";
				((Button)Field( dlg, "ButtonOk" )).PerformClick();
			} ) );
			Assertion.AssertEquals( kPlane, doc.MissionProperties.Player1 );

			doc.Serialize( m_sFolder + "Props.mix" );
			readDoc.Unserialize( m_sFolder + "Props.mix" );
			Assertion.AssertEquals( "Lead", readDoc.MissionProperties.Player1.Name );
			Assertion.AssertEquals( "Attack", readDoc.MissionProperties.P1WingmanState );
			Assertion.AssertEquals( "05", readDoc.MissionProperties.Hour );
			Assertion.AssertEquals( 3, readDoc.MissionProperties.TeamInfo.GetInsignia( 0 ) );
			Assertion.AssertEquals( "Battle", readDoc.MissionProperties.MissionMusic );

			// Reopened, the dialog shows the hour saved; a new hour typed over it is stored too.
			Assertion.Assert( WhileUp( "menuToolsMissionProperties", typeof(MissionPropertiesDlg), delegate( Form dlg )
			{
				((NumericUpDown)Field( dlg, "HourUD" )).Text = "7";
				((Button)Field( dlg, "ButtonOk" )).PerformClick();
			} ) );
			Assertion.AssertEquals( "07", doc.MissionProperties.Hour );

			doc.World.RemoveObject( "Lead" );
			Assertion.AssertNull( doc.MissionProperties.Player1 );
		}
		finally
		{
			readDoc.World.Cleanup();
			if ( doc.World.GetObject( "Lead" ) != null )
				doc.World.RemoveObject( "Lead" );
			doc.MissionProperties.Player1 = null;
			doc.MissionProperties.MissionMusic = "(none)";
			doc.MissionProperties.TeamInfo.SetInsignia( 0, 0 );
		}
	}

	/// <summary>
	/// Saving validates the mission properties: a mission with no Player 1 fails, with the
	/// dialog's error in the list, and passes once a player is set.
	/// </summary>
	public void TestValidationFailsWithoutPlayer()
	{
		SLEDDoc doc = MainForm.ActiveSLEDDoc;
		Assertion.AssertNull( doc.MissionProperties.Player1 );
		Assertion.Assert( !doc.Logic.Validate() );
		bool bListed = false;
		foreach ( Diagnostics.Error kError in doc.Logic.ErrorList )
		{
			bListed |= kError.Message == MainForm.theForm.MissionPropertiesDlg.Error.Message;
		}
		Assertion.Assert( bListed );

		GameObject kPlane = doc.World.CreateObject( "Lead", App.GameSchema.GetObjectTypeByName( "P40" ), Vector3D.CreateVector3D( 0.0f, 0.0f, 0.0f ) );
		try
		{
			doc.MissionProperties.Player1 = kPlane;
			Assertion.Assert( doc.Logic.Validate() );
		}
		finally
		{
			doc.MissionProperties.Player1 = null;
			doc.World.RemoveObject( "Lead" );
		}
	}

	/// <summary>
	/// The cutaway view reports the distance and angles around the chosen target.
	/// </summary>
	public void TestCutawayReportsCamera()
	{
		SLEDDoc doc = MainForm.ActiveSLEDDoc;
		doc.World.CreateObject( "Bridge", App.GameSchema.GetObjectTypeByName( "P40" ), Vector3D.CreateVector3D( 100.0f, 0.0f, 100.0f ) );
		int iCameras = doc.World.Cameras.Count;
		string sStatus = null;
		try
		{
			Assertion.Assert( WhileUp( "menuItemCutawayViewPanel", typeof(CutawayEditDlg), delegate( Form dlg )
			{
				((ComboBox)Field( dlg, "TargetCB" )).SelectedIndex = 0;
				sStatus = ((Label)Field( dlg, "StatusLabel" )).Text;
			} ) );
			Assertion.Assert( sStatus, sStatus.StartsWith( "Distance: " ) );
			Assertion.AssertEquals( iCameras, doc.World.Cameras.Count );
		}
		finally
		{
			doc.World.RemoveObject( "Bridge" );
		}
	}

	/// <summary>
	/// Help > Quick Tips shows the shipped tips, and shows them again after being closed.
	/// </summary>
	public void TestQuickTipsShowAgain()
	{
		Form kTips = (Form)Field( MainForm.theForm, "m_kHelpDlg" );
		Click( "menuHelpQuickTips" );
		Assertion.Assert( kTips.Visible );
		Assertion.Assert( ((RichTextBox)Field( kTips, "HelpEdit" )).Text.StartsWith( "SLED Quick Tips" ) );

		kTips.Close();
		Assertion.Assert( !kTips.IsDisposed );
		Click( "menuHelpQuickTips" );
		Assertion.Assert( kTips.Visible );
		kTips.Hide();
	}

	/// <summary>
	/// Help > Tool Tips On flips the setting the logic nodes read.
	/// </summary>
	public void TestToolTipsToggleRemembered()
	{
		bool bBefore;
		Preferences.Retrieve( "ToolTipsOn", out bBefore, true );
		Click( "menuItemToolTip" );
		bool bAfter;
		Preferences.Retrieve( "ToolTipsOn", out bAfter, true );
		Click( "menuItemToolTip" );
		Assertion.AssertEquals( !bBefore, bAfter );
	}

	/// <summary>
	/// Help > About SLED shows the product and its version.
	/// </summary>
	public void TestAbout()
	{
		string sText = null;
		Assertion.Assert( WhileUp( "menuItemAboutSLED", typeof(AboutDlg), delegate( Form dlg )
		{
			sText = ((Label)Field( dlg, "label1" )).Text;
			((Button)dlg.AcceptButton).PerformClick();
		} ) );
		Assertion.Assert( sText, sText.IndexOf( "Version" ) > 0 );
	}

	/// <summary>
	/// The Palettes menu hides a palette, the layout is stored in the preferences and
	/// brought back from them after the palette was shown again.
	/// </summary>
	public void TestPaletteLayoutStoredAndRestored()
	{
		MenuItem kMenu = (MenuItem)Field( MainForm.theForm, "menuPalettes" );
		MenuItem kPages = null;
		foreach ( MenuItem m in kMenu.MenuItems )
		{
			if ( m.Text == "Pages" )
				kPages = m;
		}
		try
		{
			kPages.PerformClick();
			Assertion.Assert( !Palette( "Pages" ).Visible );
			MainForm.theForm.PaletteManager.SaveWindowConfiguration( "ToolsTest" );

			string sFile = m_sFolder + "Preferences.xml";
			Preferences.Export( sFile );
			Preferences.Import( sFile );

			kPages.PerformClick();
			Assertion.Assert( Palette( "Pages" ).Visible );
			MainForm.theForm.PaletteManager.RestoreWindowConfiguration( "ToolsTest" );
			Assertion.Assert( !Palette( "Pages" ).Visible );
		}
		finally
		{
			MainForm.theForm.PaletteManager.SetPaletteVisibility( "Pages", true );
		}
	}

	/// <summary>
	/// A palette hidden for one kind of document is shown again for the kind it belongs to, and
	/// the Palettes menu that pops up, Mono's merged copy included, checks the visible ones.
	/// </summary>
	public void TestPalettesShownAndChecked()
	{
		PaletteManager kPalettes = MainForm.theForm.PaletteManager;
		kPalettes.SetPaletteVisibility( "Groups", false );
		kPalettes.SetPaletteVisibility( "Groups", true );
		Assertion.Assert( Palette( "Groups" ).Visible );

		Menu kMenu = MainForm.theForm.ActiveMdiChild.MergedMenu;
		if ( kMenu == null )
			kMenu = MainForm.theForm.Menu;
		foreach ( MenuItem kTop in kMenu.MenuItems )
		{
			if ( kTop.Text != "&Palettes" )
				continue;
			Call( kTop, "OnPopup", EventArgs.Empty );
			foreach ( MenuItem m in kTop.MenuItems )
			{
				Assertion.AssertEquals( m.Text, Palette( m.Text ).Visible, m.Checked );
			}
			return;
		}
		Assertion.Fail( "no Palettes menu" );
	}
}
}
