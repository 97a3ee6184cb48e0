/*
 * Holds mission-wide settings for the editor: the two player objects and their wingman states,
 * time of day, music, object pool, AI and TGL file lists, team info and the mission bounds
 * rectangle, and moves them to and from XML. Loading happens in two phases. Unserialize stores the
 * player names in a write depot and hands that depot to ObjectPoolData and TeamInfo. FixupRefs
 * then reads the names back through a read depot and resolves them to GameObjects in the document,
 * so it must run after Unserialize. Setting Player1 or Player2 keeps the PlayerObject flag in
 * step, and setting MissionBounds raises MissionBoundsUpdated.
 */
using System;
using System.Xml;
using System.Drawing;

using GartaRa.Common.Collections;
using GartaRa.Common.Asset;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;


namespace GartaRa.Tools.SLED
{
	public class MissionProperties : ISLEDSerializable
	{
		private GartaRa.Tools.SLED.Data.GameObject m_Player1;
		private GartaRa.Tools.SLED.Data.GameObject m_Player2;

		public GartaRa.Tools.SLED.Data.GameObject Player1 
		{
			get 
			{ 
				return m_Player1;
			} 
			// The flag is handed over in order: the object being replaced loses it before the new
			// one gains it. Assigning the same object again clears and then sets the flag, leaving
			// it true.
			set 
			{ 
				// unset 'player object' flag on old Player1
				if (m_Player1 != null)
				{
					m_Player1.PlayerObject = false;
				}

				// assign new Player1
				m_Player1 = value;

				// set 'player object' flag on new Player1
				if (m_Player1 != null)
				{
					m_Player1.PlayerObject = true;
				}
			} 
		}

		public GartaRa.Tools.SLED.Data.GameObject Player2 
		{ 
			get 
			{ 
				return m_Player2;
			} 
			// Same flag handover as Player1, for the second player slot.
			set 
			{ 
				// unset 'player object' flag on old Player2
				if (m_Player2 != null)
				{
					m_Player2.PlayerObject = false;
				}
				// assign new Player2
				m_Player2 = value;
				// set 'player object' flag on new Player2
				if (m_Player2 != null)
				{
					m_Player2.PlayerObject = true;

				}
			} 
		}

		/// <summary>
		/// Written to XML as they stand, and on load only overwritten when the file has the
		/// element, so they stay null until set or loaded.
		/// </summary>
		public string P1WingmanState;
		public string P2WingmanState;
		/// <summary>
		/// Time parts are kept as strings; Unserialize pads one-character values to two.
		/// </summary>
		private string m_sMissionMusic;
		private string m_sHour;
		private string m_sMinute;
		private string m_sSecond;
		private ObjectPoolData m_ObjectPoolData;
		public GartaRa.Common.Collections.StringCollection AIFiles;
		public GartaRa.Common.Collections.StringCollection TGLFiles;
		private LocalizationDatabase m_kDatabase;
		private TeamInfo m_TeamInfo;
		/// <summary>
		/// Changing it through the MissionBounds property raises MissionBoundsUpdated; Unserialize
		/// writes this field directly, so loading raises no event.
		/// </summary>
		private System.Drawing.RectangleF m_MissionBounds;
		public event System.EventHandler MissionBoundsUpdated;

		public MissionProperties()
		{
			AIFiles = new GartaRa.Common.Collections.StringCollection();
			TGLFiles = new GartaRa.Common.Collections.StringCollection();
			m_ObjectPoolData = new ObjectPoolData();
			m_TeamInfo = new TeamInfo();
			// The same defaults Unserialize gives a file without these values.
			m_sHour = "12";
			m_sMinute = "00";
			m_sSecond = "00";
			m_sMissionMusic = "(none)";
		}

		public System.Drawing.RectangleF MissionBounds
		{
			get { return m_MissionBounds; }
			// Raises MissionBoundsUpdated on every set, even when the value is unchanged.
			set 
			{
				m_MissionBounds = value;
				if (MissionBoundsUpdated != null) 
				{
					MissionBoundsUpdated(this, new EventArgs());
				}
			}
		}

		public string MissionMusic 
		{
			get { return m_sMissionMusic; }
			set { m_sMissionMusic = value; }
		}

		public string Hour
		{
			get { return m_sHour; }
			set { m_sHour = value; }
		}

		public string Minute
		{
			get { return m_sMinute; }
			set { m_sMinute = value; }
		}

		public string Second
		{
			get { return m_sSecond; }
			set { m_sSecond = value; }
		}

		public ObjectPoolData ObjectPoolData { get { return m_ObjectPoolData; } }
		public LocalizationDatabase TGLDatabase
		{
			get { return m_kDatabase; }
			set { m_kDatabase = value; }
		}
		public TeamInfo TeamInfo
		{
			get { return m_TeamInfo; }
		}

		/// <summary>
		/// Empties kParent, attributes included, and writes one Filename element per TGL file in
		/// list order.
		/// </summary>
		public void SerializeTGLFiles(XmlNode kParent)
		{
			kParent.RemoveAll();
			foreach(string TGLfile in TGLFiles)
			{
				XmlHelper.AppendElementWithText(kParent, DataLabel.Filename, TGLfile); 
			}
		}

		/// <summary>
		/// Returns the first TGL path, or the empty string when the list is empty.
		/// </summary>
		public string GetFirstTGL()
		{
			if (TGLFiles.Count < 1)
			{
				return string.Empty;
			}
			else
			{
				string sTGLfilePath = TGLFiles[0];
				return sTGLfilePath;
			}
		}

		/// <summary>
		/// Replaces the TGL list with a single entry built from sPath and sNewTGLFile; with no TGL
		/// files it does nothing. An empty sPath becomes the directory part of the current first
		/// entry, trailing backslash included: maps\m1\old.tgl gives maps\m1\. A path with no
		/// backslash gives LastIndexOf -1 and so an empty prefix.
		/// </summary>
		public void ReplaceTGLFile(string sNewTGLFile, string sPath)
		{
			if (TGLFiles.Count < 1)
			{
				return;
			}
			string sTGLfilePath = TGLFiles[0];
			if (sTGLfilePath != null)
			{
				// no path given, so take it from the existing file
				if (sPath.Equals(string.Empty))
				{
					sPath = sTGLfilePath.Substring(0, sTGLfilePath.LastIndexOf('\\') + 1);
				}
				// only 1 tgl file allowed, so remove any existing ones before
				TGLFiles.Clear();
				sNewTGLFile = sPath + @"\" + sNewTGLFile;
				TGLFiles.Add(sNewTGLFile);
			}
		}

		/// <summary>
		/// Saves only when a database is attached and holds at least one item; otherwise it does
		/// nothing.
		/// </summary>
		public void SaveTGLFile()
		{
			if (TGLDatabase != null && TGLDatabase.Items.Count > 0)
			{
				TGLDatabase.Save(false);
			}
		}

		/// <summary>
		/// Same guard as the overload above, but passes the given name on to the database's Save.
		/// </summary>
		public void SaveTGLFile(string sMissionDescName)
		{
			if (TGLDatabase != null && TGLDatabase.Items.Count > 0)
			{
				TGLDatabase.Save(sMissionDescName);
			}
		}
		/// <summary>
		/// Writes every property into kParent, creating or replacing child elements. A null player
		/// is written as the name "none", and each WingmanState element is moved to follow its
		/// Player element so the pair stays together in the file.
		/// </summary>
		public void Serialize(XmlNode kParent)
		{
			// Mission properties variables
			if(Player1 != null)
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Player1, Player1.Name);
			else
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Player1, "none");
			XmlHelper.SafeReplaceValue(kParent, DataLabel.WingmanState1, P1WingmanState);
			XmlHelper.MoveChildAfter(kParent, DataLabel.WingmanState1, DataLabel.Player1);
			if(Player2 != null)
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Player2, Player2.Name);
			else
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Player2, "none");
			XmlHelper.SafeReplaceValue(kParent, DataLabel.WingmanState2, P2WingmanState);
			XmlHelper.MoveChildAfter(kParent, DataLabel.WingmanState2, DataLabel.Player2);
			// A missing element is appended, an existing one replaced.
			if (kParent.SelectSingleNode(DataLabel.Hour) == null)
			{
				XmlHelper.AppendElementWithText(kParent, DataLabel.Hour, Hour);
			} 
			else
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Hour, Hour);
			}
			if (kParent.SelectSingleNode(DataLabel.Minute) == null) 
			{
				XmlHelper.AppendElementWithText(kParent, DataLabel.Minute, Minute);
			} 
			else 
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Minute, Minute);
			}
			if (kParent.SelectSingleNode(DataLabel.Second) == null)
			{
				XmlHelper.AppendElementWithText(kParent, DataLabel.Second, Second);
			} 
			else 
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.Second, Second);
			}
			if (kParent.SelectSingleNode(DataLabel.MissionMusic) == null)
			{
				XmlHelper.AppendElementWithText(kParent, DataLabel.MissionMusic, MissionMusic);
			} 
			else 
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.MissionMusic, MissionMusic);
			}


			// Pool sizes are recalculated right before writing so the saved values match the
			// current data.
			XmlNode kElement = XmlHelper.SafeCreateElement(kParent, ObjectPoolData.SuggestedName);
			ObjectPoolData.CalculateObjectPoolSizes();
			ObjectPoolData.Serialize(kElement);

			// The AIFiles element is emptied before appending, so entries removed from the list
			// don't stay in the file.
			kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.AIFiles);
			kElement.RemoveAll();
			foreach (string sAIFile in AIFiles)
			{
				XmlHelper.AppendElementWithText(kElement, DataLabel.Filename, sAIFile); 
			}

			kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.TGLFiles);
			SerializeTGLFiles(kElement);
			kElement = XmlHelper.SafeCreateElement(kParent, TeamInfo.SuggestedName);
			TeamInfo.Serialize(kElement);

			// Bounds are stored as two corners: Coord1 is (Left, Top) and Coord2 is (Right,
			// Bottom). For X=10, Y=20, Width=30, Height=40 that writes (10, 20) and (40, 60).
			kElement = XmlHelper.SafeCreateElement(kParent, DataLabel.MissionBounds);
			{
				XmlNode coord1Element = XmlHelper.SafeCreateElement(kElement, DataLabel.Coord1);
				XmlHelper.SafeReplaceValue(coord1Element, DataLabel.X, MissionBounds.Left);
				XmlHelper.SafeReplaceValue(coord1Element, DataLabel.Y, MissionBounds.Top);
				XmlNode coord2Element = XmlHelper.SafeCreateElement(kElement, DataLabel.Coord2);
				XmlHelper.SafeReplaceValue(coord2Element, DataLabel.X, MissionBounds.Right);
				XmlHelper.SafeReplaceValue(coord2Element, DataLabel.Y, MissionBounds.Bottom);
			}
		}

		/// <summary>
		/// Reads properties from kParent. Player names aren't resolved here; they are stored under
		/// the keys Player1 and Player2 in the write depot for FixupRefs.
		/// </summary>
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			ObjectDepot writeDepot = depot.PushWrite();
			writeDepot["Player1"] = (string)XmlHelper.GetTextValue(kParent, DataLabel.Player1);
			if (kParent.SelectSingleNode(DataLabel.WingmanState1) != null)
			{
				P1WingmanState = XmlHelper.GetTextValue(kParent, DataLabel.WingmanState1);
			}

			writeDepot["Player2"] = (string)XmlHelper.GetTextValue(kParent, DataLabel.Player2);
			if (kParent.SelectSingleNode(DataLabel.WingmanState2) != null)
			{
				P2WingmanState = XmlHelper.GetTextValue(kParent, DataLabel.WingmanState2);
			}
			// Hour, Minute and Second fall back to 12, 00 and 00 when their element is missing or
			// empty.
			if (kParent.SelectSingleNode(DataLabel.Hour) != null)
			{
				Hour = XmlHelper.GetTextValue(kParent, DataLabel.Hour);
				if(Hour == null || Hour.Equals(string.Empty))
				{
					Hour = "12";
				}
			}
			else
			{
				Hour = "12";
			}
			if (kParent.SelectSingleNode(DataLabel.Minute) != null)
			{
				Minute = XmlHelper.GetTextValue(kParent, DataLabel.Minute);
				if(Minute == null || Minute.Equals(string.Empty))
				{
					Minute = "00";
				}
			}
			else
			{
				Minute = "00";
			}
			if (kParent.SelectSingleNode(DataLabel.Second) != null)
			{
				Second = XmlHelper.GetTextValue(kParent, DataLabel.Second);
				if(Second == null || Second.Equals(string.Empty))
				{
					Second = "00";
				}
			}
			else
			{
				Second = "00";
			}
			// Just to make sure the format of the TM is correct
			if(Hour.Length == 1)
			{
				// A one-character value is padded, so 7 becomes 07; longer values are kept
				// unchanged.
				Hour = "0" + Hour;
			}
			if(Minute.Length == 1)
			{
				Minute = "0" + Minute;
			}
			if(Second.Length == 1)
			{
				Second = "0" + Second;
			}
			// Missing music falls back to "(none)", matching the constructor default.
			if (kParent.SelectSingleNode(DataLabel.MissionMusic) != null)
			{
				MissionMusic = XmlHelper.GetTextValue(kParent, DataLabel.MissionMusic);
			} 
			else
			{
				MissionMusic = "(none)";
			}


			XmlNode kElement = XmlHelper.SafeSelectElement(kParent, ObjectPoolData.SuggestedName);
			ObjectPoolData.Unserialize(kElement, writeDepot);

			// Both file lists are cleared before reloading, so afterwards they hold only the
			// file's non-empty entries.
			AIFiles.Clear();
			XmlNodeList kFileNodes = kParent.SelectNodes(DataLabel.AIFiles+"/"+DataLabel.Filename);
			foreach(XmlNode kNode in kFileNodes)
			{
				// A Filename element with no text is skipped, as in the TGL loop below.
				if(kNode.FirstChild != null)
					AIFiles.Add(kNode.FirstChild.Value);
			}

			TGLFiles.Clear();
			XmlNodeList TGLFileNodes = kParent.SelectNodes(DataLabel.TGLFiles+"/"+DataLabel.Filename);
			foreach(XmlNode kNode in TGLFileNodes)
			{
				if(kNode.FirstChild != null)
					TGLFiles.Add(kNode.FirstChild.Value);
			}

			kElement = XmlHelper.SafeSelectElement(kParent, TeamInfo.SuggestedName);
			TeamInfo.Unserialize(kElement, writeDepot);   

			// Rebuilds the rectangle from its corners. X and Y must be set first, because Width
			// and Height subtract the new Left and Top: Coord1 (10, 20) and Coord2 (40, 60) give
			// Width 30 and Height 40.
			kElement = XmlHelper.SafeSelectElement(kParent, DataLabel.MissionBounds);
			{
				XmlNode coord1Element = XmlHelper.SafeSelectElement(kElement, DataLabel.Coord1);
				m_MissionBounds.X = XmlHelper.GetFloatValue(coord1Element, DataLabel.X);
				m_MissionBounds.Y = XmlHelper.GetFloatValue(coord1Element, DataLabel.Y);
				XmlNode coord2Element = XmlHelper.SafeSelectElement(kElement, DataLabel.Coord2);
				m_MissionBounds.Width = XmlHelper.GetFloatValue(coord2Element, DataLabel.X) - MissionBounds.Left;
				m_MissionBounds.Height = XmlHelper.GetFloatValue(coord2Element, DataLabel.Y) - MissionBounds.Top;
			}
		}

		/// <summary>
		/// Resolves the player names saved by Unserialize to document objects; assigning through
		/// the Player1 and Player2 setters also sets their PlayerObject flags. The cast requires
		/// each object found to be a GameObject. ObjectPoolData and TeamInfo then resolve their own
		/// references from the same read depot.
		/// </summary>
		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			ObjectDepot readDepot = depot.PushRead();
			Player1 = (GartaRa.Tools.SLED.Data.GameObject)doc.GetTraitHolderByName((string)readDepot["Player1"]);
			Player2 = (GartaRa.Tools.SLED.Data.GameObject)doc.GetTraitHolderByName((string)readDepot["Player2"]);

			ObjectPoolData.FixupRefs(doc, readDepot);
			TeamInfo.FixupRefs(doc, readDepot);
		}

		/// <summary>
		/// Element name under which these properties are stored.
		/// </summary>
		public string SuggestedName
		{
			get { return DataLabel.MissionProperties;}
		}

	}
}
