using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using GartaRa.Common.TypeEditors;
using GartaRa.Common.Collections;

using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Diagnostics;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED
{
public class App
{
	static public GameSchema GameSchema = null;
	
	static public GlobalVarCollection GlobalVariables;
	
	/// <summary>
	/// This is a relative path, so it depends on Init having already set the current directory to
	/// TeslaDir.
	/// </summary>
	static public string GlobalVariablesFilename = "Missions/MissVars.xml";
	
	static public string TeslaDir = "C:/Tesla/Current/Build/";
	/// <summary>
	/// Preferences are kept per user under local application data, separate from the build folder.
	/// </summary>
	static public string AppDataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GartaRa", "SLED") + Path.DirectorySeparatorChar;
	
	static public ErrorList	ErrorLog = new ErrorList();

	private App() {}
	
	
	/// <summary>
	/// This method is specifically excludeded from the Init() method, because it needs to be 
	/// called from the NUnit tests at startup to set up some essential stuff.
	/// </summary>
	static public void LoadGameSchema()
	{
		GameSchema = GartaRa.Tools.SLED.Schema.GameSchema.LoadGameSchema( TeslaDir );
	}
	
    static public void Init()
    {
    	// Set the default home directory
    	TeslaDir = GetHomeDirectory();
    	// The relative paths used later resolve against this folder.
    	Directory.SetCurrentDirectory( TeslaDir );
        if ( !Directory.Exists( AppDataDir ) )
            Directory.CreateDirectory( AppDataDir );
        
        // Load preferences to see if we're in advanced mode
        Preferences.Import( AppDataDir + "SLEDPreferences.xml" );
        // AdvancedMode falls back to false when the preferences file does not hold it.
        bool bTemp;
        Preferences.Retrieve("AdvancedMode", out bTemp, false);
        Settings.AdvancedMode = bTemp;
        
    	
    	// Init runs these steps in order: locate and enter the home folder, read the preferences,
    	// load the schema, load the global variables, then register the editors and create the
    	// client.
    	LoadGameSchema();

        
        GlobalVariables = new GlobalVarCollection();
        GlobalVariables.Load();
        
    	
    	
    	RegisterPropertyEditors();
    	CreateGameClient();
    }

    /// <summary>
    /// Reads the main window, so it has to run while MainForm.theForm still exists. The stored size
    /// is the current size even when the window is maximized or minimized.
    /// </summary>
    static public void Terminate()
    {
    	// Save preferences
        Preferences.Store( "MainFormHeight", MainForm.theForm.Size.Height );
        Preferences.Store( "MainFormWidth", MainForm.theForm.Size.Width );
        
        bool b = MainForm.theForm.WindowState.Equals(FormWindowState.Maximized);
        Preferences.Store("Maximized", b);
        b = MainForm.theForm.WindowState.Equals(FormWindowState.Minimized);
        Preferences.Store("Minimized", b);
        
        Preferences.Export( AppDataDir + "SLEDPreferences.xml" );
    }
    
    
    	
	/// <summary>
	/// Walks up from the current directory to the first folder that contains SLED.exe. When none is
	/// found, it falls back to TeslaDir with a backslash appended, which can double a trailing
	/// slash.
	/// </summary>
	static private string GetHomeDirectory()
	{
		DirectoryInfo p = new DirectoryInfo( Directory.GetCurrentDirectory() );
		
		// Go until we find a directory with SLED.exe in it.
		// this is not the best way to do this.
		while ( (p != null) && (p.GetFiles("SLED.exe").Length < 1) )
		{
			p = p.Parent;
		}
		
		if ( p != null )
			return p.FullName + Path.DirectorySeparatorChar;
		else
			return TeslaDir + "\\";
	}	
	
	static TeslaClientSLED	m_kGameClient = null;
	/// <summary>
	/// The client is created on first use when Init has not created it.
	/// </summary>
	static public TeslaClientSLED GameClient { get { if (m_kGameClient == null) CreateGameClient(); return m_kGameClient; } }
	static void		CreateGameClient() { m_kGameClient = new TeslaClientSLED( TeslaDir ); }
	
	
	static public void RegisterPropertyEditors()
	{
		EditorRegistry.Instance.RegisterEditorType( typeof(ITraitHolder), typeof(TraitHolderEditor) );
	}
}

}
