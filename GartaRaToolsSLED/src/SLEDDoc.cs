using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksums;
using GartaRa.Common.Asset;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Diagnostics;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// The SLED.Doc class is the root-level data structure and is the
	/// main interface with TraitHolder collections that the rest of the program
	/// should be using.  Use the collections exposed here to adjust the workspace
	/// 
	/// Adding children to a specific TraitHolderProvider should only occur in the
	/// UI code, so all internal collections (like a Group) are read-only from the
	/// perspective of the UI.
	/// </summary>
	public class SLEDDoc : ITraitHolderProvider, IEnumerable
	{
		private const int NUM_SLD_FILES = 5;
		private GameWorld m_kWorld = null;
		private VariableCollection m_VariableList = new VariableCollection();
		private GoalCollection m_GoalList = new GoalCollection();
		private MissionHeader m_MissionHeader = new MissionHeader();
		private GroupManager m_Groups = null;
		private TargetGroupCollection m_TargetGroups = new TargetGroupCollection();
		private AirfieldCollection m_Airfields = new AirfieldCollection();
		private GameLogic m_GameLogic = null;
		private MissionProperties m_MissionProperties = new MissionProperties();
		private FilteredTraitHolderProvider m_FilteredDocument = null;
		private string m_sFilename = "";
		/// <summary>
		/// Holds the bundle's member file names by slot: 0 .mix, 1 .mhx, 2 .tgl, 3 _desc.tgl, 4
		/// .xml, 5 the bundle path. The loops in the zip and cleanup methods depend on this order.
		/// </summary>
		private string[] m_kSLDFileList = new string[NUM_SLD_FILES + 1];

		public SLEDDoc()
		{
			m_GameLogic = new GameLogic();
			m_kWorld = new GameWorld(App.GameClient);
			m_kWorld.Document = this;
			m_Groups = new GroupManager();
			// The filter view wraps this document, so it must be created after the world and
			// groups exist.
			m_FilteredDocument = new FilteredTraitHolderProvider(MainForm.theForm.ObjectFilter, this);

			// register to detect world and group changes so the entire doc can
			// easily update its child listings
			m_kWorld.AddingTraitHolder += new TraitHolderEventHandler(ChildProvider_Adding);
			m_kWorld.RemovingTraitHolder += new TraitHolderEventHandler(ChildProvider_Removing);
			m_kWorld.TraitHolderNameChanged += new TraitHolderNameEventHandler(ChildProvider_NameChange);
			m_Groups.AddingTraitHolder += new TraitHolderEventHandler(ChildProvider_Adding);
			m_Groups.RemovingTraitHolder += new TraitHolderEventHandler(ChildProvider_Removing);
			m_Groups.TraitHolderNameChanged += new TraitHolderNameEventHandler(ChildProvider_NameChange);
		}

		#region Data exposure functions
		public GameWorld World
		{
			get { return m_kWorld; }
		}

		public VariableCollection Variables
		{
			get { return m_VariableList; }
		}

		public GoalCollection Goals
		{
			get { return m_GoalList; }
		}

		public MissionHeader MissionHeader
		{
			get { return m_MissionHeader; }
		}

		public GroupManager Groups
		{
			get { return m_Groups; }
		}

		public TargetGroupCollection TargetGroups
		{
			get { return m_TargetGroups; }
		}

		public AirfieldCollection Airfields
		{
			get { return m_Airfields; }
		}

		public GameLogic Logic
		{
			get { return m_GameLogic; }
		}

		public MissionProperties MissionProperties
		{
			get { return m_MissionProperties; }
		}

		public FilteredTraitHolderProvider Filtered
		{
			get { return m_FilteredDocument; }
		}

		public string Filename
		{
			get { return m_sFilename; }
			set { m_sFilename = value; }
		}

		/// <summary>
		/// The .tgl member last extracted from a bundle, under its own name.
		/// </summary>
		public string BundleTGLFile
		{
			get { return m_kSLDFileList[2]; }
		}

		public bool IsEnvironmentFile
		{
			// The check ignores case and looks at the ending only, so "mapevx" without a dot also
			// counts.
			get { return m_sFilename.ToLower().EndsWith("evx"); }
		}
		#endregion

		#region Infrastructure for Name-Checking
		/// <summary>
		/// Returns the root if it is free, otherwise the first free "root-N" counting from 1. For
		/// example, if "Tank" and "Tank-1" are taken, the result is "Tank-2".
		/// </summary>
		public string GetUniqueName( string root )
		{
			if (!NameExists(root))
				return root;
			int i = 1;
			string sAttempt = root + "-" + i;
			while (NameExists(sAttempt))
			{
				i++;
				sAttempt = root + "-" + i;
			}
			return sAttempt;
		}

		//
		// NameExists - This method is to be used for checking name
		//  consistency amongst all viewable TraitHolders
		//
		private bool NameExists(string name)
		{
			// A name is taken if any group, world object or target group uses it, so uniqueness
			// holds across all three collections.
			return (m_Groups[name] != null ||
					m_kWorld.GetObject(name) != null ||
					m_TargetGroups[name] != null);
		}
		#endregion

		#region Global References

		/// <summary>
		/// Remove references made to this object
		/// </summary>
		public void RemoveReferencesTo(ITraitHolder th)
		{
			m_Groups.RemoveReferencesTo(th);
			m_TargetGroups.RemoveReferencesTo(th);
			m_GameLogic.RemoveReferencesTo(th);
		}

		public void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
			m_Groups.ReplaceReferencesTo(primary, newcomer);
			m_TargetGroups.ReplaceReferencesTo(primary, newcomer);
			m_GameLogic.ReplaceReferencesTo(primary, newcomer);
		}
		#endregion

		#region Localization Accessors
		public LocalizationItemCollection GetAvailableTGLStrings()
		{
			LocalizationItemCollection full = new LocalizationItemCollection();

			// start with TTeslaTest-like sets
			if (Settings.AdvancedMode)
			{
				LocalizationDatabase tglItems;

				foreach (string str in this.MissionProperties.TGLFiles)
				{
					try 
					{
						tglItems = LocalizationDatabase.Create(App.TeslaDir + str.Replace('\\', '/'));
						foreach (LocalizationItem li in tglItems.Items)
						{
							full.Add(li);
						}
					}
					catch (System.IO.FileNotFoundException e)
					{
						// A missing TGL file is logged and skipped, so the other files still
						// contribute their strings.
						System.Console.WriteLine( e.ToString() );
					}
				}
			}
			else
			{
				// Outside advanced mode, strings come only from the mission's own database and not
				// from the listed TGL files.
				if (this.MissionProperties.TGLDatabase != null)
					full = this.MissionProperties.TGLDatabase.Items;
			}

			return full;
		}
		#endregion

		#region ITraitHolderProvider Imp

		public event TraitHolderEventHandler AddingTraitHolder;

		public event TraitHolderEventHandler RemovingTraitHolder;

		public event TraitHolderNameEventHandler TraitHolderNameChanged;
			
		#endregion

		#region Utilities for Locating Child ITraitHolders
		public ITraitHolder GetTraitHolderByName( string Name ) 
		{
			// searches world and groups for the ith
			// object under name.  If not found, returns null
			ITraitHolder th;
			th = World.GetTraitHolderByName( Name );
			if ( th == null ) 
				th = Groups.GetTraitHolderByName( Name );
			return th;
		}
		#endregion

		#region IEnumerable Imp
		public IEnumerator GetEnumerator()
		{
			return new SLEDDocEnumerator(this);
		}
		#endregion

		#region Event bubblers

		//if the children of the world or group classes have an event bubbled up,
		//we need to catch them so that the entire doc can update its IEnumerable
		//interface (mostly) for the treeview and other access (plus, serialization)
		private void ChildProvider_Adding(Object sender, TraitHolderEventArgs e)
		{			
			if(AddingTraitHolder != null)
				AddingTraitHolder(sender, e);
		}

		/// <summary>
		/// Listeners hear of the removal before references to the removed holders are purged from
		/// groups, target groups and logic.
		/// </summary>
		private void ChildProvider_Removing(Object sender, TraitHolderEventArgs e)
		{
			if(RemovingTraitHolder != null)
				RemovingTraitHolder(sender, e);
			//we also need to detect removed TraitHolders so we can clean up any
			//references to them (mainly, in objectives)
			foreach(ITraitHolder th in e.TraitHolders)
				RemoveReferencesTo(th);
		}

		private void ChildProvider_NameChange(Object sender, TraitHolderNameEventArgs e)
		{
			if(TraitHolderNameChanged != null)
				TraitHolderNameChanged(sender, e);
		}
		#endregion

		#region Serialization Methods

		/// <summary>
		/// Walks the world's children first, then the groups. The mode flag makes sure the switch
		/// to groups happens once, so a second false from the groups ends the walk.
		/// </summary>
		private class SLEDDocEnumerator : IEnumerator
		{
			private SLEDDoc m_doc;
			public int mode = 0;
			public IEnumerator iter = null;
			
			
			public SLEDDocEnumerator(SLEDDoc doc)
			{
				m_doc = doc;
				Reset();
			}
			public Object Current
			{
				get
				{
					return iter.Current;
				}
			}
			public bool MoveNext()
			{
				bool b = iter.MoveNext();

				if (!b && mode==0)
				{
					mode = 1;
					iter = m_doc.Groups.GetEnumerator();
					b = iter.MoveNext();
				}
				return b;
			}
			/// <summary>
			/// Reset always starts again from the world enumerator.
			/// </summary>
			public void Reset()
			{
				mode = 0;
				iter = m_doc.World.GetEnumerator();
			}
		}

		/// <summary>
		/// The same list and order drive saving and both loading passes. Each item is stored under
		/// its own suggested element name.
		/// </summary>
		private SerializationList GetSerializationList()
		{
			SerializationList list = new SerializationList();
			list.Add(new SerializationEntry(World));
			list.Add(new SerializationEntry(Variables));
			list.Add(new SerializationEntry(Goals));
			list.Add(new SerializationEntry(Groups));
			list.Add(new SerializationEntry(Logic));
			list.Add(new SerializationEntry(TargetGroups));
			list.Add(new SerializationEntry(MissionProperties));
			list.Add(new SerializationEntry(Airfields));
			return list;
		}
		#endregion

		#region Serialization IO
		private bool FileIsWriteable( string sFilename )
		{
			if ( File.Exists(sFilename) )
			{
				FileInfo file = new FileInfo( sFilename );
				if((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					return false;
				}
			}
			return true;
		}

		public string GenerateMissionHeaderFilename( string sBaseFilename )
		{
			// Assumes a three-letter extension, for example "Alpha.mix" becomes "Alpha.mhx". A
			// name with no extension, or a shorter one, loses real characters, and a name under
			// four characters throws.
			return sBaseFilename.Substring( 0, sBaseFilename.Length - 4 ) + ".mhx";
		}


		//
		// WriteMiniXmlFile
		//
		// 
		//	<?xml version = 1.0 ?>
		//	<Mission>
		//		<Name>Tutorials_A_Tut_Intro</Name>
		//		<Filename>Custom/TutorialsATutIntro.mix</Filename>
		//		<Segmented>0</Segmented>
		//		<Speech />
		//		<Music />
		//		<Zip>Custom/TutorialsATutIntro.sld</Zip>
		//		<Hidden>0</Hidden>
		//		<Campaign>0</Campaign>
		//		<UserCreated>1</UserCreated>
		//		<ProtectedUserCreated>1</ProtectedUserCreated>   Only written when the bundle is protected
		//	</Mission> 
		//	
		// Usage: call before ZIP compressing a set to write the mission's
		//        description XML file; an existing read-only file is left alone
		//
		private void WriteMiniXMLFile( string sRelativeFileName, bool bProtect )
		{
			string sXMLFile = sRelativeFileName + ".xml";
			FileInfo file = new FileInfo( sRelativeFileName + ".xml" );

			// If file already exists read-only, do not overwrite it!
			if(file.Exists && ((file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly))
			{
				return;
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				XmlDocument firstDoc = new XmlDocument();
				if (file.Exists)
				{
					firstDoc.Load( sXMLFile );
				}

				StringBuilder sXMLDoc = new StringBuilder( 200 );
				sXMLDoc.Append("<?xml version=\"1.0\"?>" );
				sXMLDoc.Append("<Mission>" );
				sXMLDoc.Append("<Name>" );
				sXMLDoc.Append( sRelativeFileName );
				sXMLDoc.Append("</Name>" );

				sXMLDoc.Append( "<Filename>Custom/" );
				sXMLDoc.Append( sRelativeFileName );
				sXMLDoc.Append(".mix</Filename>" );

				sXMLDoc.Append("<Segmented>0</Segmented>" );
				sXMLDoc.Append("<Speech/>" );
				if (this.MissionProperties.MissionMusic.Equals("(none)") || this.MissionProperties.MissionMusic.Equals(string.Empty))
				{
					sXMLDoc.Append("<Music/>" );
				}
				else
				{
					sXMLDoc.Append( "<Music>" );
					sXMLDoc.Append( this.MissionProperties.MissionMusic );
					sXMLDoc.Append( "</Music>" );
				}
				sXMLDoc.Append( "<Zip>Custom/" );
				sXMLDoc.Append( sRelativeFileName );
				sXMLDoc.Append(".sld</Zip>" );
				sXMLDoc.Append("<Hidden>0</Hidden>" );
				sXMLDoc.Append("<Campaign>0</Campaign>" );
				sXMLDoc.Append("<UserCreated>1</UserCreated>" );
				if (bProtect)
					sXMLDoc.Append("<ProtectedUserCreated>1</ProtectedUserCreated>" );
				sXMLDoc.Append( "</Mission>");

				firstDoc.LoadXml( sXMLDoc.ToString() );

				XmlTextWriter xtw = new XmlTextWriter( sXMLFile, Encoding.ASCII );
				xtw.Formatting = System.Xml.Formatting.Indented;
				doc.WriteTo(xtw);
				xtw.Flush();
				xtw.Close();

				firstDoc.Save( sXMLFile );
			} 
			catch ( XmlException XmlEx )
			{
				System.Console.WriteLine( XmlEx.ToString() );
			}
		}

		public bool SerializeConvertToSLD ( string filename )
		{
			bool cResult = true;
			string sMHXFile = string.Empty;
			// Basename is the text between the last separator and the last dot. For example,
			// "C:\Missions\Alpha.sld" gives 12 and 17, so the basename is "Alpha". The member
			// files are then named relative to the current directory.
			int iDirStart = filename.LastIndexOfAny(new char[]{'\\', '/'})+1;
			int iExtStart = filename.LastIndexOf('.');
			string sBasename = filename.Substring( iDirStart, iExtStart - iDirStart );

			// Old missions may not have a description file, so create one.
			try
			{
				// A mission with no localization database gets its first listed TGL file copied
				// into place as both description files. The main .tgl is copied only if it does
				// not already exist.
				if (this.MissionProperties.TGLDatabase == null)
				{
					// Listed paths use the game's backslashes; '/' works on every system.
					string sDescriptionFile = App.TeslaDir + this.MissionProperties.GetFirstTGL().Replace('\\', '/');
					FileInfo fFile = new FileInfo( sDescriptionFile );
					if( fFile.Exists )
					{
						File.Copy(sDescriptionFile, sBasename + "_desc.tgl", true);
						if (!File.Exists(sBasename + ".tgl"))
						{
							File.Copy(sDescriptionFile, sBasename + ".tgl", true);
						}
					}
				}
			}
			catch (Exception e)
			{
				System.Console.Write( e.ToString() );
			}

			
			m_kSLDFileList[0] = sBasename + ".mix";
			m_kSLDFileList[1] = sBasename + ".mhx";
			m_kSLDFileList[2] = sBasename + ".tgl";
			m_kSLDFileList[3] = sBasename + "_desc.tgl";
			m_kSLDFileList[4] = sBasename + ".xml";
			m_kSLDFileList[5] = filename;

			WriteMiniXMLFile( sBasename, true );
		
			// Save mission to new name
			try
			{
				sMHXFile = m_kSLDFileList[1];
				// Written where the bundle packs it from (the current directory).
				filename = m_kSLDFileList[0];
				
				// The mission's TGL reference is redirected to the basename's .tgl under "Custom",
				// matching the name it has inside the bundle.
				this.MissionProperties.ReplaceTGLFile(m_kSLDFileList[2], "Custom");
			}
			catch(ArgumentOutOfRangeException e)
			{
				System.Console.WriteLine( e.ToString() );
				return false;
			}

			// Check to see if any of the mission's "app-required" files are writeable
			if (!FileIsWriteable(filename))
			{
				System.Windows.Forms.MessageBox.Show("could not save to file. " + filename + " is not writeable.\n", "Unable to save");
				return false;
			}
			if (!FileIsWriteable(sMHXFile))
			{
				System.Windows.Forms.MessageBox.Show("could not save to file. " + sMHXFile + " is not writeable.\n", "Unable to save");
				return false;
			}

			// If this is an old mission, the appropriate sld files are not
			// needed per se, but will go along with their tle's save instead
			if (this.MissionProperties.TGLDatabase != null)
			{
				string missionTGLFile = m_kSLDFileList[2];
				if (!FileIsWriteable(missionTGLFile))
				{
					System.Windows.Forms.MessageBox.Show("could not save to file. " + missionTGLFile + " is not writeable.\n", "Unable to save");
					return false;
				}
				missionTGLFile = m_kSLDFileList[3];
				if (!FileIsWriteable(missionTGLFile))
				{
					System.Windows.Forms.MessageBox.Show("could not save to file. " + missionTGLFile + " is not writeable.\n", "Unable to save");
					return false;
				}
				
				this.MissionProperties.SaveTGLFile();
				if (!File.Exists(m_kSLDFileList[2]))
				{
					File.Copy(this.MissionProperties.TGLDatabase.DatabaseFilename, m_kSLDFileList[2], true);
				}
			}
			// The description file is always written to the _desc.tgl slot, so the bundle has one
			// even for missions that had no database.
			this.MissionProperties.SaveTGLFile( m_kSLDFileList[3] );

			// Save mission header
			SaveMissionHeader(sMHXFile);


			// create root SLD node
			XmlDocument doc = new XmlDocument();

			// An existing file is loaded first so that any content not covered by the
			// serialization list survives the rewrite. A file that fails to parse is replaced by a
			// fresh document.
			if (File.Exists(filename))
			{
				try
				{
					doc.Load(filename);
				}
				catch (XmlException XmlEx)
				{
					XmlEx.ToString();
				}
			}

			XmlNode docRoot = doc.SelectSingleNode(DataLabel.Scenario);
			if (null == docRoot)
			{
				docRoot = doc.CreateElement(DataLabel.Scenario);
				doc.AppendChild(docRoot);
			}

			// Save environment file if there is one
			if (m_kWorld.EnvironmentFilename != "")
			{
				XmlHelper.SafeReplaceValue(doc.DocumentElement, DataLabel.EnvironmentFilename, m_kWorld.EnvironmentFilename);
			}

			// get serialization entries and daisy chain them onto the root too
			SerializationList l = GetSerializationList();
			foreach (SerializationEntry e in l)
			{
				// SafeCreateElement either creates or reuses the named child of the root, so each
				// collection writes into its own section.
				e.Item.Serialize( XmlHelper.SafeCreateElement( docRoot, e.Item.SuggestedName) );
				e.Success = true;
			}

			TeslaExporter tex = new TeslaExporter();
			tex.Export(this, docRoot);
			
			try 
			{
				doc.Save(filename);
			}
			catch (UnauthorizedAccessException e)
			{
				System.Windows.Forms.MessageBox.Show("Unable to save to " + filename + ".\n" + e.Message + "\nDo you have it checked out?", "Unable to save"); 
				return false;
			}

			// Save SLD package
			try 
			{
				ZipSLDBundle(true);
			}
			catch (Exception e)
			{
				System.Console.WriteLine( e.ToString() );
				return false;
			}
			
			return cResult;
		}

		public bool Serialize(string filename)
		{
			bool cResult = true;
		
			if ( IsEnvironmentFile ) 
			{
				World.SerializeEnvironmentFile( filename );
			}
			else
			{
				string sMHXFile = string.Empty;
				bool bSaveAs = false;
				if (Settings.AdvancedMode)
				{
					sMHXFile = GenerateMissionHeaderFilename( filename );
				}
				else
				{
					int iDirStart = filename.LastIndexOfAny(new char[]{'\\', '/'})+1;
					int iExtStart = filename.LastIndexOf('.');
					string sBasename = filename.Substring( iDirStart, iExtStart - iDirStart );

					// A different target than the bundle last opened or saved counts as save-as.
					// Unless the mission came from a template, the extracted files of the previous
					// bundle are deleted first.
					if (!filename.ToLower().Equals(m_kSLDFileList[5].ToLower()))
					{
						bSaveAs = true;
						if (!Settings.OpenFromTemplate)
						{
							RemoveSLDFiles();
						}
					}

					m_kSLDFileList[0] = sBasename + ".mix";
					m_kSLDFileList[1] = sBasename + ".mhx";
					m_kSLDFileList[2] = sBasename + ".tgl";
					m_kSLDFileList[3] = sBasename + "_desc.tgl";
					m_kSLDFileList[4] = sBasename + ".xml";
					m_kSLDFileList[5] = filename;

					WriteMiniXMLFile( sBasename, false );
			
					// Plain save or save-as, the mission and header are written to the extracted
					// .mix and .mhx names rather than to the bundle path the caller passed, and the
					// TGL reference names the .tgl member saved with them.
					try
					{
						sMHXFile = m_kSLDFileList[1];
						filename = m_kSLDFileList[0];
				
						this.MissionProperties.ReplaceTGLFile(m_kSLDFileList[2], "Custom");
					}
					catch(ArgumentOutOfRangeException e)
					{
						System.Console.WriteLine( e.ToString() );
						return false;
					}
				}
				// Check to see if any of the mission's "app-required" files are writeable
				if (!FileIsWriteable(filename))
				{
					System.Windows.Forms.MessageBox.Show("could not save to file. " + filename + " is not writeable.\n", "Unable to save");
					return false;
				}
				if (!FileIsWriteable(sMHXFile))
				{
					System.Windows.Forms.MessageBox.Show("could not save to file. " + sMHXFile + " is not writeable.\n", "Unable to save");
					return false;
				}

				// If this is an old mission, the appropriate sld files are not
				// needed per se, but will go along with their tle's save instead
				if (!Settings.AdvancedMode)
				{
					string missionTGLFile = m_kSLDFileList[2];
					if (!FileIsWriteable(missionTGLFile))
					{
						System.Windows.Forms.MessageBox.Show("could not save to file. " + missionTGLFile + " is not writeable.\n", "Unable to save");
						return false;
					}
					missionTGLFile = m_kSLDFileList[3];
					if (!FileIsWriteable(missionTGLFile))
					{
						System.Windows.Forms.MessageBox.Show("could not save to file. " + missionTGLFile + " is not writeable.\n", "Unable to save");
						return false;
					}
				}

				// Save new descriptions.
				// We should always save the _desc file, but not the other .tgl file unless it's a new mission.
				if (!Settings.AdvancedMode && this.MissionProperties.TGLDatabase != null)
				{
					// On save-as, the localization database is pointed at the new basename's .tgl
					// before saving, so the strings are not written back to the old mission's
					// file.
					if (bSaveAs)
						this.MissionProperties.TGLDatabase.DatabaseFilename = m_kSLDFileList[2];
					this.MissionProperties.SaveTGLFile();
					this.MissionProperties.SaveTGLFile(m_kSLDFileList[3]);
				}

				// Save mission header
				SaveMissionHeader(sMHXFile);

				// create root SLD node
				XmlDocument doc = new XmlDocument();

				if (File.Exists(filename))
				{
					try
					{
						doc.Load(filename);
					}
					catch (XmlException XmlEx)
					{
						XmlEx.ToString();
					}
				}

				XmlNode docRoot = doc.SelectSingleNode(DataLabel.Scenario);
				if (null == docRoot)
				{
					docRoot = doc.CreateElement(DataLabel.Scenario);
					doc.AppendChild(docRoot);
				}

				// Save environment file if there is one
				if (m_kWorld.EnvironmentFilename != "")
				{
					XmlHelper.SafeReplaceValue(doc.DocumentElement, DataLabel.EnvironmentFilename, m_kWorld.EnvironmentFilename);
				}

				// get serialization entries and daisy chain them onto the root too
				SerializationList l = GetSerializationList();
				foreach (SerializationEntry e in l)
				{
					e.Item.Serialize( XmlHelper.SafeCreateElement( docRoot, e.Item.SuggestedName) );
					e.Success = true;
				}

				TeslaExporter tex = new TeslaExporter();
				tex.Export(this, docRoot);
			
				try 
				{
					doc.Save(filename);
				}
				catch (UnauthorizedAccessException e)
				{
					System.Windows.Forms.MessageBox.Show("Unable to save to " + filename + ".\n" + e.Message + "\nDo you have it checked out?", "Unable to save"); 
					return false;
				}

				if (!Settings.AdvancedMode)
				{
					// Save SLD package
					try 
					{
						// For a plain save, the new zip was written to "<bundle>.tmp". It replaces
						// the bundle only after packing returns, and the temp file is then
						// removed.
						ZipSLDBundle(bSaveAs);
						if (!bSaveAs)
						{
							File.Copy(m_kSLDFileList[5] + ".tmp", m_kSLDFileList[5], true );
							File.Delete(m_kSLDFileList[5] + ".tmp");
						}
					}
					catch (Exception e)
					{
						System.Console.WriteLine( e.ToString() );
						return false;
					}
				}
			}

			return cResult;
		}
		
		/// <summary>
		/// The header file carries the header, the goals and the TGL file list, which lets mission
		/// lists read them without parsing the full mission.
		/// </summary>
		private void SaveMissionHeader( string sFilename )
		{
			XmlDocument Doc = new XmlDocument();
			XmlElement element = Doc.CreateElement( MissionHeader.SuggestedName );
			Doc.AppendChild( element );

			MissionHeader.Serialize( element );

			XmlElement goals = XmlHelper.SafeCreateElement( element, Goals.SuggestedName );
			Goals.Serialize( goals );

			XmlNode tglFiles = XmlHelper.SafeCreateElement( element, DataLabel.TGLFiles );
			MissionProperties.SerializeTGLFiles( tglFiles );
			
			try 
			{
				Doc.Save( sFilename );
			}
			catch (UnauthorizedAccessException e)
			{
				System.Windows.Forms.MessageBox.Show("Unable to save to " + sFilename + ".\n" + e.Message + "\nDo you have it checked out?", "Unable to save"); 
			}
		}

		//
		// Input:  String - name of file to open
		//         String - out param to contain filename of the extracted mission file
		//
		// Output: Bool - true if success, false if operation failed in some way
		//                exception handling is minimal since the code isn't doing
		//                any exchange format conversions
		//
		private bool UnzipSLDBundle( string filename, out string sMIXName )
		{
			sMIXName = string.Empty;
			if ( Settings.AdvancedMode)
			{
				return false;
			}
			// Only .sld and .tld bundles are unpacked. Slot 5 remembers the bundle path so that
			// later saves and RemoveSLDFiles act on the same bundle.
			if ( filename.EndsWith(".sld") || filename.EndsWith(".tld") )
			{
				m_kSLDFileList[5] = filename;
			}
			else
			{
				return false;
			}

			ZipInputStream Unzipper = new ZipInputStream( File.OpenRead(filename) );
			ZipEntry theEntry = null;
			bool cResult = true;

			try
			{
				int iEntryCount = 0;
				while ((theEntry = Unzipper.GetNextEntry()) != null)
				{
					string fileName = Path.GetFileName(theEntry.Name.Replace('\\', '/'));
					if (!fileName.Equals(string.Empty))
					{
						iEntryCount++;
					}

					if ( fileName.EndsWith( ".mix" ) )
					{
						sMIXName = fileName;
						m_kSLDFileList[0] = fileName;
					}
					else if ( fileName.EndsWith( ".mhx" ) )
					{
						m_kSLDFileList[1] = fileName;
					}
					else if ( fileName.EndsWith( ".tgl" ) && !fileName.EndsWith( "_desc.tgl" ) )
					{
						m_kSLDFileList[2] = fileName;
					}
					else if ( fileName.EndsWith( "_desc.tgl" ) )
					{
						m_kSLDFileList[3] = fileName;
					}
					else if ( fileName.EndsWith( ".xml" ) )
					{
						m_kSLDFileList[4] = fileName;
					}


					if ( fileName != string.Empty )
					{
						// Entries are extracted into the current directory by file name alone, so
						// any folder prefix inside the zip, such as "Custom\", is dropped. An
						// existing file with the same name is overwritten.
						FileStream StreamObj = File.Create( fileName );
						int size = 2048;
						byte[] data = new byte[2048];
						while (true)
						{
							size = Unzipper.Read( data, 0, data.Length );
							if ( size > 0 )
							{
								StreamObj.Write( data, 0, size );
							}
							else
							{
								break;
							}
						}
						StreamObj.Close();
					}
				}

				// Number of files must be five or, if we're missing tgl/_desc.tgl, at most two fewer.
				if ((iEntryCount != NUM_SLD_FILES) && (iEntryCount + 2 < NUM_SLD_FILES))
				{
					cResult = false;
				}
			}
			catch (Exception e)
			{
				System.Console.WriteLine( e.ToString() );
				cResult = false;
			}
			finally
			{
				if ( null != Unzipper )
				{
					Unzipper.Close();
				}
			}

			return cResult;
		}

		/// <summary>
		/// Packs slots 0 to 4 of the file list (.mix, .mhx, .tgl, _desc.tgl, .xml) into one zip
		/// under a "Custom\" folder. Slot 5 is the bundle path itself and is never packed. When
		/// this is not a save-as, the zip goes to "&lt;bundle&gt;.tmp" so the existing bundle stays
		/// intact until the caller copies the temp over it. Exceptions are logged here and then
		/// rethrown, so callers see a packing failure through an exception.
		/// </summary>
		private void ZipSLDBundle( bool bSaveAs )
		{
			ZipOutputStream Zipper = null;

			try
			{
				Crc32 crc = new Crc32();

				
				if (!bSaveAs)
				{
					Zipper = new ZipOutputStream( File.Create( m_kSLDFileList[5] + ".tmp" ));
				}
				else
				{
					Zipper = new ZipOutputStream( File.Create( m_kSLDFileList[5] ));
				}

				Zipper.SetLevel(6);

				for ( int i = 0; i < NUM_SLD_FILES; ++i )
				{
					FileStream fs = File.OpenRead( m_kSLDFileList[i] );

					// The checked cast throws instead of wrapping when a file is larger than
					// int.MaxValue bytes. The whole file is read into memory so its CRC and size
					// can be set on the entry before PutNextEntry.
					byte [] buffer = new byte[ checked( (int)fs.Length ) ];
					fs.Read( buffer, 0, buffer.Length );
					ZipEntry entry = new ZipEntry("Custom\\" + m_kSLDFileList[i]);
				
					entry.DateTime = DateTime.Now;
					entry.Size = fs.Length;
					
					fs.Close();

					// The same Crc32 object is reused for every entry, so it must be reset, or
					// each entry's CRC would also cover the bytes of the files before it.
					crc.Reset();
					crc.Update(buffer);
					
					entry.Crc = crc.Value;
					
					Zipper.PutNextEntry(entry);
				
					Zipper.Write(buffer, 0, buffer.Length);
				}
			}
			catch ( Exception e )
			{
				System.Console.WriteLine (e.ToString() );
				throw;
			}
			finally
			{
				if ( null != Zipper )
				{
					Zipper.Finish();
					Zipper.Close();
				}
			}	
		}

		/// <summary>
		/// Deletes the extracted member files (slots 0 to 4) and any leftover temp bundle. The
		/// bundle itself in slot 5 is kept. Files that cannot be deleted because access is denied
		/// are skipped.
		/// </summary>
		public void RemoveSLDFiles()
		{
			// Delete the temporary versions of these files
			for ( int i = 0; i < NUM_SLD_FILES; ++i )
			{
				try
				{
					string theFile = m_kSLDFileList[i];
					if ( File.Exists(theFile) )
					{
						File.Delete(theFile);
					}
				}
				catch ( UnauthorizedAccessException ) {}
			}
			if (File.Exists(m_kSLDFileList[5] + ".tmp"))
			{
				try 
				{
					File.Delete(m_kSLDFileList[5] + ".tmp");
				}
				catch ( UnauthorizedAccessException ) {}
			}
		}

		/// <summary>
		/// Deletes only slots 3 and 4, the _desc.tgl and .xml files.
		/// </summary>
		public void RemovePartialSLDFiles()
		{
			for ( int i = 3; i < NUM_SLD_FILES; ++i )
			{
				try
				{
					string theFile = m_kSLDFileList[i];
					if ( File.Exists(theFile) )
					{
						File.Delete(theFile);
					}
				}
				catch ( UnauthorizedAccessException ) {}
			}
		}

		public void Unserialize(string filename)
		{
			App.ErrorLog.Clear();
			string sOpenedBundleMIX;
			if (!Settings.AdvancedMode)
			{
				sOpenedBundleMIX = string.Empty;
				if (UnzipSLDBundle( filename, out sOpenedBundleMIX ))
				{
					filename = sOpenedBundleMIX;
				}
				else
				{
					// Extracted files from a failed or partial unpack are deleted before giving
					// up, and nothing else is loaded.
					this.RemoveSLDFiles();
					App.ErrorLog.Add( new Error( "Unable to open '" + filename + ".", 
						Error.SeverityType.B_Critical ) );
					return;
				}
			}

			// The header is derived from the mission file name, which after unpacking is the
			// extracted .mix.
			string sMHXFile = GenerateMissionHeaderFilename( filename );
			LoadMissionHeader( sMHXFile );

			XmlDocument doc = new XmlDocument();

			doc.Load( filename );

			XmlNode root = doc.DocumentElement;
			// Only a document whose root element is the scenario label is accepted.
			if ( null == root || root.Name != DataLabel.Scenario )
			{
				throw new XmlException( "Error reading XML.", new Exception() );
			}

			ObjectDepot theDepot = new ObjectDepot();
			
			
			// Setting the environment file name will make the world reload its terrain if need be
			// so this one item is not contained in our serialization list
			try 
			{
				// Setting the environment file here happens before the object pass below. The
				// object pass looks world objects up by name, so it relies on the world having
				// been reloaded from that file first.
				m_kWorld.EnvironmentFilename  = XmlHelper.GetTextValue( doc.DocumentElement, DataLabel.EnvironmentFilename );
			}
			catch ( ElementNotFoundException enfe ) 
			{
				App.ErrorLog.Add( new Error( "Unable to locate '" + enfe.ElementName + 
					"'.  Environment file will remain blank.", 
					Error.SeverityType.D_Warning ) );

			}

			// Element attributes and UnserializationTable fixups for Environment Objects
			XmlNodeList EnvironmentObjects = root.SelectNodes( DataLabel.EnvironmentObjects + "/" + DataLabel.Object );

			foreach ( XmlNode nodeObject in EnvironmentObjects )
			{
				string strName = XmlHelper.GetTextValue( nodeObject, DataLabel.Name );
				ITraitHolder th = World.GetTraitHolderByName( strName );
				if ( null != th && th is GameObject )
				{
					GameObject obj = (GameObject) th;
					// A missing team element defaults to team 1.
					obj.Team = XmlHelper.GetIntValue( nodeObject, DataLabel.Team, 1 );
					obj.Important = XmlHelper.GetBoolValue( nodeObject, DataLabel.Important, false );
					string strParentName = XmlHelper.GetTextValue( nodeObject, DataLabel.ParentObject, "" );
					if ( null != strParentName && !strParentName.Equals("") )
					{
						// Only the parent's name is kept here. The object is resolved after all
						// fixups, because the parent may be any world object, including one not
						// yet created.
						obj.ParentName = strParentName;
					}
					try
					{
						XmlNode theNode = XmlHelper.SafeSelectElement( nodeObject, DataLabel.CustomProperties );
						obj.UnserializeCustomProperties( theNode );
					}
					catch ( ElementNotFoundException ) {}
				}
			}

			// object construction fixups for elements in world
			SerializationList l = GetSerializationList();

			// First pass: every collection is read before any references are resolved, so a
			// reference may point into a collection that comes later in the list. A missing
			// section is logged, and that collection keeps whatever it held.
			foreach ( SerializationEntry e in l )
			{
				try
				{
					e.Item.Unserialize( XmlHelper.SafeSelectElement( root, e.Item.SuggestedName ), theDepot );
					e.Success = true;
				}
				catch ( ElementNotFoundException enfe ) 
				{
					App.ErrorLog.Add( new Error( "I was unable to locate '" + enfe.ElementName + 
						"'.  The most likely cause is you are loading an old or corrupt mission.  An empty set has been created for you.", 
						Error.SeverityType.B_Critical ) );
				}
			}

			// Second pass: only collections that loaded are fixed up, which avoids resolving
			// references against a section that was never read.
			foreach ( SerializationEntry e in l )
			{
				if ( e.Success )
				{
					e.Item.FixupRefs( this, theDepot );
				}
			}


			foreach ( XmlNode nodeObject in EnvironmentObjects )
			{
				string strName = XmlHelper.GetTextValue( nodeObject, DataLabel.Name );
				ITraitHolder th = World.GetTraitHolderByName( strName );
				if ( null != th && th is GameObject )
				{
					GameObject obj = (GameObject) th;
					if ( obj.ParentName != null && !obj.ParentName.Equals("") )
					{
						obj.Parent = World.GetTraitHolderByName( obj.ParentName );
					}
				}
			}

			if ( App.ErrorLog.Count > 0 )
			{
				App.ErrorLog.ShowLoadingReport();
			}
		}

		private void LoadMissionHeader( string sFilename )
		{
			XmlDocument Doc = new XmlDocument();
			try
			{
				Doc.Load( sFilename );
			}
			catch (FileNotFoundException)
			{
				App.ErrorLog.Add( new Error ( "Unable to load Mission Header (.mhx) file.  Mission Header not loaded",
					Error.SeverityType.D_Warning) );
				return;
			}

			ObjectDepot depot = new ObjectDepot();
			try
			{
				MissionHeader.Unserialize( Doc.DocumentElement, depot );
				MissionHeader.FixupRefs( this, depot );
			}
			catch (ElementNotFoundException enfe)
			{
				App.ErrorLog.Add( new Error ( "Unable to locate '" + enfe.ElementName + 
					"' in mission header.  Mission Header will be regenerated on next save",
					Error.SeverityType.D_Warning) );
			}
		}
		#endregion

	}
}
