/*
 * Fill-and-commit editor for one document's mission data. Setting EditObject first gives a
 * plain-mode document its bundle TGL database, then copies the properties and header into the
 * controls. ButtonOk_Click writes every control back and closes. Cancel leaves the document as it
 * was, apart from that database. The On* methods keep both player lists in step with world object
 * adds, removals and renames, and the removal handler also clears players that are gone. The team
 * grid is built in code after the designer layout, and PlayerPage fills and saves each player's
 * header entries.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using GartaRa.Common.Asset;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits a document's MissionProperties and MissionHeader: players, wingmen, time of day,
	/// music, AI and TGL files, team relations, and per player the role and the allowed planes and
	/// weapons. One instance is shown many times; the controls are filled whenever EditObject is
	/// set, and written back only on OK. It also checks the mission for saving.
	/// </summary>
	public class MissionPropertiesDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// First item of both player lists and of the default plane list; because it is a string,
		/// the as-casts on OK turn it into null.
		/// </summary>
		private const string NONE = "(none)";

		private System.Windows.Forms.TabControl Tabs;
		private System.Windows.Forms.TabPage MissionPage;
		private System.Windows.Forms.TabPage TeamsPage;
		private System.Windows.Forms.TabPage FilesPage;
		private PlayerPage Player1Page;
		private PlayerPage Player2Page;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox Player1CB;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox Wingman1TB;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox Player2CB;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox Wingman2TB;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.NumericUpDown HourUD;
		private System.Windows.Forms.NumericUpDown MinuteUD;
		private System.Windows.Forms.NumericUpDown SecondUD;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox MusicCB;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox MissionNameTB;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox DescriptionTB;
		private System.Windows.Forms.Label label9;
		private GartaRa.Tools.SLED.Controls.FileListEditor AIFilesEditor;
		private System.Windows.Forms.Label label10;
		private GartaRa.Tools.SLED.Controls.FileListEditor TGLFilesEditor;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		/// <summary>
		/// [from, to] relationship boxes and one insignia box per team, built in
		/// InitializeTeamControls.
		/// </summary>
		private System.Windows.Forms.ComboBox[,] m_kRelationCB = new System.Windows.Forms.ComboBox[4, 4];
		/// <summary>
		/// One box per team, indexed 0 to 3. The range is 0 to 255, since NumericUpDown's minimum
		/// defaults to 0.
		/// </summary>
		private System.Windows.Forms.NumericUpDown[] m_kInsigniaUD = new System.Windows.Forms.NumericUpDown[4];

		/// <summary>
		/// Null until EditObject is first set; the OK handler and the TGL helpers assume it is set.
		/// </summary>
		private SLEDDoc m_kDoc = null;

		/// <summary>
		/// The file list editors change their lists in place, so they get copies, which OK copies
		/// back.
		/// </summary>
		private GartaRa.Common.Collections.StringCollection m_kAIFiles = new GartaRa.Common.Collections.StringCollection();
		private GartaRa.Common.Collections.StringCollection m_kTGLFiles = new GartaRa.Common.Collections.StringCollection();

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Built at startup before any document exists, so it touches no document here.
		/// </summary>
		public MissionPropertiesDlg()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it adds controls to TeamsPage, which the
			// designer creates.
			InitializeTeamControls();
			// After "(none)" the Music list offers the schema's "Music" enumeration.
			MusicCB.Items.AddRange(App.GameSchema.GetEnumerationTemplateByName("Music").Options.ToArray());

			AIFilesEditor.RelativeRoot = App.TeslaDir;
			TGLFilesEditor.RelativeRoot = App.TeslaDir;
		}

		#region Properties

		public SLEDDoc EditObject
		{
			get { return m_kDoc; }
			set
			{
				m_kDoc = value;
				// Setting null only drops the reference; the controls keep the last document's
				// values.
				if (m_kDoc != null)
				{
					// The order matters: the database must exist before PopulateControls reads the
					// name and description from it and enables those boxes.
					LoadTGLDatabase();
					PopulateControls();
				}
			}
		}

		/// <summary>
		/// The error that saving reports when IsValid fails.
		/// </summary>
		public Diagnostics.Error Error
		{
			// Builds a new Error on every read; its text names the one rule IsValid checks.
			get { return new Diagnostics.Error("Mission Properties: Player 1 is not set.", Diagnostics.Error.SeverityType.B_Critical); }
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Checks the document being saved, the active one: a mission needs a Player 1. Removing
		/// an object clears it as a player, so a set player is always in the world.
		/// </summary>
		public bool IsValid()
		{
			SLEDDoc kDoc = MainForm.ActiveSLEDDoc;
			// The checks short-circuit: with no active document the later ones never run, and an
			// environment file passes whatever its players are.
			return kDoc == null || kDoc.IsEnvironmentFile || kDoc.MissionProperties.Player1 != null;
		}

		public void OnGameObjectAdded(GameObject kObject)
		{
			// Ignores objects from other documents' worlds, and does nothing while no document is
			// loaded. New items go to the end of both lists together, keeping their indices
			// aligned.
			if (m_kDoc != null && kObject.World == m_kDoc.World && IsPlayerCandidate(kObject))
			{
				Player1CB.Items.Add(kObject);
				Player2CB.Items.Add(kObject);
			}
		}

		/// <summary>
		/// Comes for objects of any document, so the players are cleared in the object's own
		/// document; nothing else would drop a deleted player.
		/// </summary>
		public void OnGameObjectRemoved(GameObject kObject)
		{
			// Needs the object to still reach its world and document when the removal is reported.
			MissionProperties kProps = kObject.World.Document.MissionProperties;
			if (kProps.Player1 == kObject)
			{
				kProps.Player1 = null;
			}
			if (kProps.Player2 == kObject)
			{
				kProps.Player2 = null;
			}

			// Remove does nothing for an object that is not listed, such as a non-candidate or an
			// object of another document.
			Player1CB.Items.Remove(kObject);
			Player2CB.Items.Remove(kObject);
		}

		/// <summary>
		/// Both player lists hold the same items in the same order; putting the object back in
		/// its slot redraws its new name.
		/// </summary>
		public void OnGameObjectNameChanged(TraitHolderNameEventArgs e)
		{
			// The index found in Player1CB is reused for Player2CB. A miss (-1) means the object
			// was never a candidate.
			int i = Player1CB.Items.IndexOf(e.TraitHolder);
			if (i >= 0)
			{
				Player1CB.Items[i] = e.TraitHolder;
				Player2CB.Items[i] = e.TraitHolder;
			}
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.Tabs = new System.Windows.Forms.TabControl();
			this.MissionPage = new System.Windows.Forms.TabPage();
			this.TeamsPage = new System.Windows.Forms.TabPage();
			this.FilesPage = new System.Windows.Forms.TabPage();
			this.Player1Page = new PlayerPage();
			this.Player2Page = new PlayerPage();
			this.label1 = new System.Windows.Forms.Label();
			this.Player1CB = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.Wingman1TB = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.Player2CB = new System.Windows.Forms.ComboBox();
			this.label4 = new System.Windows.Forms.Label();
			this.Wingman2TB = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.HourUD = new System.Windows.Forms.NumericUpDown();
			this.MinuteUD = new System.Windows.Forms.NumericUpDown();
			this.SecondUD = new System.Windows.Forms.NumericUpDown();
			this.label6 = new System.Windows.Forms.Label();
			this.MusicCB = new System.Windows.Forms.ComboBox();
			this.label7 = new System.Windows.Forms.Label();
			this.MissionNameTB = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.DescriptionTB = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.AIFilesEditor = new GartaRa.Tools.SLED.Controls.FileListEditor();
			this.label10 = new System.Windows.Forms.Label();
			this.TGLFilesEditor = new GartaRa.Tools.SLED.Controls.FileListEditor();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.Tabs.SuspendLayout();
			this.MissionPage.SuspendLayout();
			this.FilesPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// Tabs
			// 
			this.Tabs.Controls.AddRange(new System.Windows.Forms.Control[] {
																			   this.MissionPage,
																			   this.Player1Page,
																			   this.Player2Page,
																			   this.TeamsPage,
																			   this.FilesPage});
			this.Tabs.Location = new System.Drawing.Point(8, 8);
			this.Tabs.Name = "Tabs";
			this.Tabs.SelectedIndex = 0;
			this.Tabs.Size = new System.Drawing.Size(512, 456);
			this.Tabs.TabIndex = 0;
			// 
			// MissionPage
			// 
			this.MissionPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.DescriptionTB,
																					  this.label8,
																					  this.MissionNameTB,
																					  this.label7,
																					  this.MusicCB,
																					  this.label6,
																					  this.SecondUD,
																					  this.MinuteUD,
																					  this.HourUD,
																					  this.label5,
																					  this.Wingman2TB,
																					  this.label4,
																					  this.Player2CB,
																					  this.label3,
																					  this.Wingman1TB,
																					  this.label2,
																					  this.Player1CB,
																					  this.label1});
			this.MissionPage.Name = "MissionPage";
			this.MissionPage.TabIndex = 0;
			this.MissionPage.Text = "Mission";
			// 
			// Player1Page
			// 
			this.Player1Page.Name = "Player1Page";
			this.Player1Page.TabIndex = 1;
			this.Player1Page.Text = "Player 1";
			// 
			// Player2Page
			// 
			this.Player2Page.Name = "Player2Page";
			this.Player2Page.TabIndex = 2;
			this.Player2Page.Text = "Player 2";
			// 
			// TeamsPage
			// 
			this.TeamsPage.Name = "TeamsPage";
			this.TeamsPage.TabIndex = 3;
			this.TeamsPage.Text = "Teams";
			// 
			// FilesPage
			// 
			this.FilesPage.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.TGLFilesEditor,
																					this.label10,
																					this.AIFilesEditor,
																					this.label9});
			this.FilesPage.Name = "FilesPage";
			this.FilesPage.TabIndex = 4;
			this.FilesPage.Text = "Files";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 20);
			this.label1.TabIndex = 0;
			this.label1.Text = "Player 1:";
			// 
			// Player1CB
			// 
			this.Player1CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Player1CB.Location = new System.Drawing.Point(96, 8);
			this.Player1CB.Name = "Player1CB";
			this.Player1CB.Size = new System.Drawing.Size(160, 21);
			this.Player1CB.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(272, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 20);
			this.label2.TabIndex = 2;
			this.label2.Text = "Wingman state:";
			// 
			// Wingman1TB
			// 
			this.Wingman1TB.Location = new System.Drawing.Point(368, 8);
			this.Wingman1TB.Name = "Wingman1TB";
			this.Wingman1TB.Size = new System.Drawing.Size(120, 20);
			this.Wingman1TB.TabIndex = 3;
			this.Wingman1TB.Text = "";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 40);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(88, 20);
			this.label3.TabIndex = 4;
			this.label3.Text = "Player 2:";
			// 
			// Player2CB
			// 
			this.Player2CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.Player2CB.Location = new System.Drawing.Point(96, 40);
			this.Player2CB.Name = "Player2CB";
			this.Player2CB.Size = new System.Drawing.Size(160, 21);
			this.Player2CB.TabIndex = 5;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(272, 40);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(96, 20);
			this.label4.TabIndex = 6;
			this.label4.Text = "Wingman state:";
			// 
			// Wingman2TB
			// 
			this.Wingman2TB.Location = new System.Drawing.Point(368, 40);
			this.Wingman2TB.Name = "Wingman2TB";
			this.Wingman2TB.Size = new System.Drawing.Size(120, 20);
			this.Wingman2TB.TabIndex = 7;
			this.Wingman2TB.Text = "";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 80);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 20);
			this.label5.TabIndex = 8;
			this.label5.Text = "Time (h:m:s):";
			// 
			// HourUD
			// 
			this.HourUD.Location = new System.Drawing.Point(96, 80);
			this.HourUD.Maximum = new System.Decimal(23);
			this.HourUD.Name = "HourUD";
			this.HourUD.Size = new System.Drawing.Size(48, 20);
			this.HourUD.TabIndex = 9;
			// 
			// MinuteUD
			// 
			this.MinuteUD.Location = new System.Drawing.Point(152, 80);
			this.MinuteUD.Maximum = new System.Decimal(59);
			this.MinuteUD.Name = "MinuteUD";
			this.MinuteUD.Size = new System.Drawing.Size(48, 20);
			this.MinuteUD.TabIndex = 10;
			// 
			// SecondUD
			// 
			this.SecondUD.Location = new System.Drawing.Point(208, 80);
			this.SecondUD.Maximum = new System.Decimal(59);
			this.SecondUD.Name = "SecondUD";
			this.SecondUD.Size = new System.Drawing.Size(48, 20);
			this.SecondUD.TabIndex = 11;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(8, 112);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 20);
			this.label6.TabIndex = 12;
			this.label6.Text = "Music:";
			// 
			// MusicCB
			// 
			this.MusicCB.Items.AddRange(new object[] {
														 NONE});
			this.MusicCB.Location = new System.Drawing.Point(96, 112);
			this.MusicCB.Name = "MusicCB";
			this.MusicCB.Size = new System.Drawing.Size(160, 21);
			this.MusicCB.TabIndex = 13;
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(8, 152);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(88, 20);
			this.label7.TabIndex = 14;
			this.label7.Text = "Mission name:";
			// 
			// MissionNameTB
			// 
			this.MissionNameTB.Location = new System.Drawing.Point(96, 152);
			this.MissionNameTB.Name = "MissionNameTB";
			this.MissionNameTB.Size = new System.Drawing.Size(392, 20);
			this.MissionNameTB.TabIndex = 15;
			this.MissionNameTB.Text = "";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 184);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(88, 20);
			this.label8.TabIndex = 16;
			this.label8.Text = "Description:";
			// 
			// DescriptionTB
			// 
			this.DescriptionTB.Location = new System.Drawing.Point(96, 184);
			this.DescriptionTB.Multiline = true;
			this.DescriptionTB.Name = "DescriptionTB";
			this.DescriptionTB.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.DescriptionTB.Size = new System.Drawing.Size(392, 120);
			this.DescriptionTB.TabIndex = 17;
			this.DescriptionTB.Text = "";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(8, 8);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(88, 16);
			this.label9.TabIndex = 0;
			this.label9.Text = "AI files:";
			// 
			// AIFilesEditor
			// 
			this.AIFilesEditor.Location = new System.Drawing.Point(8, 24);
			this.AIFilesEditor.Name = "AIFilesEditor";
			this.AIFilesEditor.Size = new System.Drawing.Size(480, 160);
			this.AIFilesEditor.TabIndex = 1;
			// 
			// label10
			// 
			this.label10.Location = new System.Drawing.Point(8, 200);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(88, 16);
			this.label10.TabIndex = 2;
			this.label10.Text = "TGL files:";
			// 
			// TGLFilesEditor
			// 
			this.TGLFilesEditor.Location = new System.Drawing.Point(8, 216);
			this.TGLFilesEditor.Name = "TGLFilesEditor";
			this.TGLFilesEditor.Size = new System.Drawing.Size(480, 160);
			this.TGLFilesEditor.TabIndex = 3;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(360, 472);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 1;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(445, 472);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 2;
			this.ButtonCancel.Text = "Cancel";
			// 
			// MissionPropertiesDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(528, 503);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.Tabs});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MissionPropertiesDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Mission Properties";
			this.Tabs.ResumeLayout(false);
			this.MissionPage.ResumeLayout(false);
			this.FilesPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Four rows (from) by four columns (to) of relationship boxes, and a row of insignia
		/// boxes, one per team.
		/// </summary>
		private void InitializeTeamControls()
		{
			// Columns sit at x = 96 + 96·index and rows at y = 32 + 28·index. For example, team 3
			// (index 2) to team 4 (index 3) is at (384, 88). The last row is at y = 116, so the
			// insignia row at y = 152 sits below it.
			for (int iTeam = 0; iTeam < 4; ++iTeam)
			{
				Label kColumn = new Label();
				kColumn.Location = new Point(96 + iTeam * 96, 8);
				kColumn.Size = new Size(88, 16);
				kColumn.Text = "To team " + (iTeam + 1);
				TeamsPage.Controls.Add(kColumn);

				Label kRow = new Label();
				kRow.Location = new Point(8, 32 + iTeam * 28);
				kRow.Size = new Size(88, 20);
				kRow.Text = "Team " + (iTeam + 1) + ":";
				TeamsPage.Controls.Add(kRow);

				for (int iTo = 0; iTo < 4; ++iTo)
				{
					ComboBox kCombo = new ComboBox();
					kCombo.DropDownStyle = ComboBoxStyle.DropDownList;
					kCombo.Location = new Point(96 + iTo * 96, 32 + iTeam * 28);
					kCombo.Size = new Size(88, 21);
					// Listed in enum order, so an index is a TeamInfo.Relationship value.
					foreach (TeamInfo.Relationship eRelation in Enum.GetValues(typeof(TeamInfo.Relationship)))
					{
						kCombo.Items.Add(TeamInfo.GetRelationshipString(eRelation));
					}
					m_kRelationCB[iTeam, iTo] = kCombo;
					TeamsPage.Controls.Add(kCombo);
				}

				NumericUpDown kInsignia = new NumericUpDown();
				kInsignia.Location = new Point(96 + iTeam * 96, 152);
				kInsignia.Size = new Size(88, 20);
				// PopulateControls sets Value straight from TeamInfo, and NumericUpDown throws on
				// a value outside 0 to 255.
				kInsignia.Maximum = 255;
				m_kInsigniaUD[iTeam] = kInsignia;
				TeamsPage.Controls.Add(kInsignia);
			}

			Label kInsigniaLabel = new Label();
			kInsigniaLabel.Location = new Point(8, 152);
			kInsigniaLabel.Size = new Size(88, 20);
			kInsigniaLabel.Text = "Insignia:";
			TeamsPage.Controls.Add(kInsigniaLabel);
		}

		#region Private methods

		/// <summary>
		/// Planes are the objects whose category the object pools count as planes; a current
		/// player is offered whatever its type.
		/// </summary>
		private static bool IsPlayerCandidate(GameObject kObject)
		{
			return kObject.PlayerObject || IsPlane(kObject.Type);
		}

		private static bool IsPlane(ObjectType kType)
		{
			// An exact, case-sensitive match on the category name.
			return kType.Category.Name.Equals("Plane");
		}

		/// <summary>
		/// In plain mode the mission's strings live in the bundle's own .tgl, which nothing else
		/// loads. This runs after a load and before the extracted files are deleted. The bundle is
		/// extracted flat into the current folder under its members' own names, which need not be
		/// the bundle's; the strings are read from the extracted .tgl and written back to base
		/// name + ".tgl", the name the bundle is saved under. Advanced mode never gets one, since
		/// it would rewrite the shared TGL file.
		/// </summary>
		private void LoadTGLDatabase()
		{
			MissionProperties kProps = m_kDoc.MissionProperties;
			// Runs only while no database is set. One set by an earlier showing or by a load is
			// kept, so edits made before survive reopening the dialog.
			if (!Settings.AdvancedMode && kProps.TGLDatabase == null)
			{
				// For example, a Filename of Missions\Raid.m gives "Raid.tgl": the folder and
				// extension are dropped.
				string sTGL = Path.GetFileNameWithoutExtension(m_kDoc.Filename) + ".tgl";
				kProps.TGLDatabase = LocalizationDatabase.Create(m_kDoc.BundleTGLFile);
				kProps.TGLDatabase.DatabaseFilename = sTGL;
			}
		}

		private void PopulateControls()
		{
			MissionProperties kProps = m_kDoc.MissionProperties;
			MissionHeader kHeader = m_kDoc.MissionHeader;

			// Each showing clears and refills the lists so they reflect the current world;
			// "(none)" is index 0 in both.
			Player1CB.Items.Clear();
			Player2CB.Items.Clear();
			Player1CB.Items.Add(NONE);
			Player2CB.Items.Add(NONE);
			foreach (GameObject kObject in m_kDoc.World)
			{
				if (IsPlayerCandidate(kObject))
				{
					Player1CB.Items.Add(kObject);
					Player2CB.Items.Add(kObject);
				}
			}
			// The cast to object gives both branches of the conditional one type.
			Player1CB.SelectedItem = (kProps.Player1 != null) ? (object)kProps.Player1 : NONE;
			Player2CB.SelectedItem = (kProps.Player2 != null) ? (object)kProps.Player2 : NONE;
			Wingman1TB.Text = kProps.P1WingmanState;
			Wingman2TB.Text = kProps.P2WingmanState;

			// Convert reads a missing value as 0.
			HourUD.Value = Convert.ToInt32(kProps.Hour);
			// A stored value outside a box's range, such as 24 hours, makes the Value setter
			// throw.
			MinuteUD.Value = Convert.ToInt32(kProps.Minute);
			SecondUD.Value = Convert.ToInt32(kProps.Second);
			// MusicCB keeps the editable default style, so a music name outside the enumeration is
			// still shown and saved as typed.
			MusicCB.Text = kProps.MissionMusic;

			LocalizationDatabase kDatabase = kProps.TGLDatabase;
			// With no database, the name and description boxes are disabled and show empty text
			// from GetTGLString.
			MissionNameTB.Enabled = (kDatabase != null);
			DescriptionTB.Enabled = (kDatabase != null);
			MissionNameTB.Text = GetTGLString("MissionName");
			DescriptionTB.Text = GetTGLString("Description");

			// Plane types come from the schema, not the world, so both pages offer every plane
			// type even if none is placed.
			ArrayList kPlaneTypes = new ArrayList();
			foreach (ObjectType kType in App.GameSchema.ObjectTypes)
			{
				if (IsPlane(kType))
				{
					kPlaneTypes.Add(kType);
				}
			}
			// Index 0 of the header's Permissions and Roles is player 1 and index 1 is player 2;
			// OK saves to the same slots.
			Player1Page.Populate(kHeader.Permissions[0], kHeader.Roles[0], kPlaneTypes);
			Player2Page.Populate(kHeader.Permissions[1], kHeader.Roles[1], kPlaneTypes);

			for (int iFrom = 0; iFrom < 4; ++iFrom)
			{
				for (int iTo = 0; iTo < 4; ++iTo)
				{
					// Uses the same [from, to] order as the save loop in ButtonOk_Click.
					m_kRelationCB[iFrom, iTo].SelectedIndex = (int)kProps.TeamInfo.GetRelationship(iFrom, iTo);
				}
				m_kInsigniaUD[iFrom].Value = kProps.TeamInfo.GetInsignia(iFrom);
			}

			// Each list is cleared before CopyTo so it holds only this document's files. The
			// editors get these copies, never the lists in kProps.
			m_kAIFiles.Clear();
			kProps.AIFiles.CopyTo(m_kAIFiles);
			AIFilesEditor.FileList = m_kAIFiles;
			m_kTGLFiles.Clear();
			kProps.TGLFiles.CopyTo(m_kTGLFiles);
			TGLFilesEditor.FileList = m_kTGLFiles;
			// Plain mode keeps the single TGL entry in step with the bundle name on save.
			TGLFilesEditor.Enabled = Settings.AdvancedMode;
		}

		private string GetTGLString(string sKey)
		{
			// A null database and a missing key both give an empty string.
			if (m_kDoc.MissionProperties.TGLDatabase != null)
			{
				LocalizationItem kItem = m_kDoc.MissionProperties.TGLDatabase.GetItem(sKey);
				if (kItem != null)
				{
					return kItem.Value;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// A plain-mode save keeps only these two keys in the _desc.tgl.
		/// </summary>
		private void SetTGLString(string sKey, string sValue)
		{
			// Called only after OK has checked that the database exists. An existing key is
			// updated in place and a missing one is appended, so no key is duplicated.
			LocalizationDatabase kDatabase = m_kDoc.MissionProperties.TGLDatabase;
			LocalizationItem kItem = kDatabase.GetItem(sKey);
			if (kItem != null)
			{
				kItem.Value = sValue;
			}
			else
			{
				kDatabase.Items.Add(new LocalizationItem(sKey, sValue));
			}
		}

		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// Needs EditObject to have been set; m_kDoc is not checked here.
			MissionProperties kProps = m_kDoc.MissionProperties;
			MissionHeader kHeader = m_kDoc.MissionHeader;

			// The "(none)" entry is a string, so it reads as no player.
			kProps.Player1 = Player1CB.SelectedItem as GameObject;
			kProps.Player2 = Player2CB.SelectedItem as GameObject;
			kProps.P1WingmanState = Wingman1TB.Text;
			kProps.P2WingmanState = Wingman2TB.Text;

			// The typed value is cast to int and padded to two digits: 7 hours becomes "07" and 0
			// seconds becomes "00".
			kProps.Hour = ((int)OkCancelDlgBase.TypedValue(HourUD)).ToString("00");
			kProps.Minute = ((int)OkCancelDlgBase.TypedValue(MinuteUD)).ToString("00");
			kProps.Second = ((int)OkCancelDlgBase.TypedValue(SecondUD)).ToString("00");
			kProps.MissionMusic = MusicCB.Text;

			// The name and description are written only when a database exists, matching the boxes
			// PopulateControls disabled.
			if (kProps.TGLDatabase != null)
			{
				SetTGLString("MissionName", MissionNameTB.Text);
				SetTGLString("Description", DescriptionTB.Text);
			}

			Player1Page.Save(kHeader.Permissions[0], kHeader.Roles[0]);
			Player2Page.Save(kHeader.Permissions[1], kHeader.Roles[1]);

			for (int iFrom = 0; iFrom < 4; ++iFrom)
			{
				for (int iTo = 0; iTo < 4; ++iTo)
				{
					// Writes back the full 4×4 grid, including each team's relation to itself.
					kProps.TeamInfo.SetRelationship(iFrom, iTo, (TeamInfo.Relationship)m_kRelationCB[iFrom, iTo].SelectedIndex);
				}
				kProps.TeamInfo.SetInsignia(iFrom, (int)OkCancelDlgBase.TypedValue(m_kInsigniaUD[iFrom]));
			}

			// Clearing then copying replaces the document's lists with the edited copies; a
			// cancelled dialog never reaches this, so the lists stay as they were.
			kProps.AIFiles.Clear();
			m_kAIFiles.CopyTo(kProps.AIFiles);
			kProps.TGLFiles.Clear();
			m_kTGLFiles.CopyTo(kProps.TGLFiles);

			// Setting DialogResult before Close is what makes ShowDialog return OK.
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// One player's role and allowed planes and weapons. The weapon lists are edited as copies
		/// and written back by Save.
		/// </summary>
		private class PlayerPage : System.Windows.Forms.TabPage
		{
			private System.Windows.Forms.Label label1;
			private System.Windows.Forms.TextBox RoleNameTB;
			private System.Windows.Forms.Label label2;
			private System.Windows.Forms.TextBox RoleDescriptionTB;
			private System.Windows.Forms.CheckBox AllowAllPlanesCB;
			private System.Windows.Forms.Label label3;
			private System.Windows.Forms.ComboBox DefaultPlaneCB;
			private System.Windows.Forms.CheckedListBox PlanesList;
			private System.Windows.Forms.CheckBox AllowAllWeaponsCB;
			private System.Windows.Forms.CheckBox AllowNoWeaponCB;
			private System.Windows.Forms.Label label4;
			private System.Windows.Forms.TextBox DefaultWeaponTB;
			private GartaRa.Tools.SLED.Controls.FileListEditor WeaponsEditor;
			private System.Windows.Forms.CheckBox AllowAllAlternateCB;
			private System.Windows.Forms.CheckBox AllowNoAlternateCB;
			private System.Windows.Forms.Label label5;
			private System.Windows.Forms.TextBox DefaultAlternateTB;
			private GartaRa.Tools.SLED.Controls.FileListEditor AlternateEditor;

			/// <summary>
			/// Working copies for the two weapon editors, refilled on each Populate.
			/// </summary>
			private GartaRa.Common.Collections.StringCollection m_kWeapons = new GartaRa.Common.Collections.StringCollection();
			private GartaRa.Common.Collections.StringCollection m_kAlternateWeapons = new GartaRa.Common.Collections.StringCollection();

			public PlayerPage()
			{
				InitializeComponent();

				WeaponsEditor.RelativeRoot = App.TeslaDir;
				AlternateEditor.RelativeRoot = App.TeslaDir;
			}

			/// <summary>
			/// Clears and refills every list, so one page instance can serve document after
			/// document.
			/// </summary>
			public void Populate(MissionHeader.PlayerPermissions kPermissions, MissionHeader.PlayerRole kRole, ArrayList kPlaneTypes)
			{
				RoleNameTB.Text = kRole.Name;
				RoleDescriptionTB.Text = kRole.Description;

				AllowAllPlanesCB.Checked = kPermissions.AllowAllPlanes;
				PlanesList.Items.Clear();
				DefaultPlaneCB.Items.Clear();
				DefaultPlaneCB.Items.Add(NONE);
				foreach (ObjectType kType in kPlaneTypes)
				{
					// Each plane starts checked if AllowedPlanes contains it; the list shows only
					// the plane types passed in.
					PlanesList.Items.Add(kType, kPermissions.AllowedPlanes.Contains(kType));
					DefaultPlaneCB.Items.Add(kType);
				}
				// "(none)" stands for a null DefaultPlane; Save turns it back into null through
				// the as-cast.
				DefaultPlaneCB.SelectedItem = (kPermissions.DefaultPlane != null) ? (object)kPermissions.DefaultPlane : NONE;

				AllowAllWeaponsCB.Checked = kPermissions.AllowAllWeapons;
				AllowNoWeaponCB.Checked = kPermissions.AllowNoWeapon;
				DefaultWeaponTB.Text = kPermissions.DefaultWeapon;
				m_kWeapons.Clear();
				kPermissions.AllowedWeapons.CopyTo(m_kWeapons);
				WeaponsEditor.FileList = m_kWeapons;

				AllowAllAlternateCB.Checked = kPermissions.AllowAllAlternateWeapons;
				AllowNoAlternateCB.Checked = kPermissions.AllowNoAlternateWeapon;
				DefaultAlternateTB.Text = kPermissions.DefaultAlternateWeapon;
				m_kAlternateWeapons.Clear();
				kPermissions.AlternateAllowedWeapons.CopyTo(m_kAlternateWeapons);
				AlternateEditor.FileList = m_kAlternateWeapons;
			}

			public void Save(MissionHeader.PlayerPermissions kPermissions, MissionHeader.PlayerRole kRole)
			{
				// Writes straight into the role and permissions objects it is given.
				kRole.Name = RoleNameTB.Text;
				kRole.Description = RoleDescriptionTB.Text;

				kPermissions.AllowAllPlanes = AllowAllPlanesCB.Checked;
				// AllowedPlanes is rebuilt from the checked items alone, and the allow-all flag is
				// stored apart from the list.
				kPermissions.AllowedPlanes.Clear();
				foreach (ObjectType kType in PlanesList.CheckedItems)
				{
					kPermissions.AllowedPlanes.Add(kType);
				}
				// The as-cast maps "(none)" to null.
				kPermissions.DefaultPlane = DefaultPlaneCB.SelectedItem as ObjectType;

				kPermissions.AllowAllWeapons = AllowAllWeaponsCB.Checked;
				kPermissions.AllowNoWeapon = AllowNoWeaponCB.Checked;
				kPermissions.DefaultWeapon = DefaultWeaponTB.Text;
				kPermissions.AllowedWeapons.Clear();
				// The weapon lists are cleared and refilled from the working copies, the same way
				// the dialog handles its file lists.
				m_kWeapons.CopyTo(kPermissions.AllowedWeapons);

				kPermissions.AllowAllAlternateWeapons = AllowAllAlternateCB.Checked;
				kPermissions.AllowNoAlternateWeapon = AllowNoAlternateCB.Checked;
				kPermissions.DefaultAlternateWeapon = DefaultAlternateTB.Text;
				kPermissions.AlternateAllowedWeapons.Clear();
				m_kAlternateWeapons.CopyTo(kPermissions.AlternateAllowedWeapons);
			}

			#region Windows Form Designer generated code
			private void InitializeComponent()
			{
				this.label1 = new System.Windows.Forms.Label();
				this.RoleNameTB = new System.Windows.Forms.TextBox();
				this.label2 = new System.Windows.Forms.Label();
				this.RoleDescriptionTB = new System.Windows.Forms.TextBox();
				this.AllowAllPlanesCB = new System.Windows.Forms.CheckBox();
				this.label3 = new System.Windows.Forms.Label();
				this.DefaultPlaneCB = new System.Windows.Forms.ComboBox();
				this.PlanesList = new System.Windows.Forms.CheckedListBox();
				this.AllowAllWeaponsCB = new System.Windows.Forms.CheckBox();
				this.AllowNoWeaponCB = new System.Windows.Forms.CheckBox();
				this.label4 = new System.Windows.Forms.Label();
				this.DefaultWeaponTB = new System.Windows.Forms.TextBox();
				this.WeaponsEditor = new GartaRa.Tools.SLED.Controls.FileListEditor();
				this.AllowAllAlternateCB = new System.Windows.Forms.CheckBox();
				this.AllowNoAlternateCB = new System.Windows.Forms.CheckBox();
				this.label5 = new System.Windows.Forms.Label();
				this.DefaultAlternateTB = new System.Windows.Forms.TextBox();
				this.AlternateEditor = new GartaRa.Tools.SLED.Controls.FileListEditor();
				this.SuspendLayout();
				// 
				// label1
				// 
				this.label1.Location = new System.Drawing.Point(8, 8);
				this.label1.Name = "label1";
				this.label1.Size = new System.Drawing.Size(88, 20);
				this.label1.TabIndex = 0;
				this.label1.Text = "Role:";
				// 
				// RoleNameTB
				// 
				this.RoleNameTB.Location = new System.Drawing.Point(96, 8);
				this.RoleNameTB.Name = "RoleNameTB";
				this.RoleNameTB.Size = new System.Drawing.Size(392, 20);
				this.RoleNameTB.TabIndex = 1;
				this.RoleNameTB.Text = "";
				// 
				// label2
				// 
				this.label2.Location = new System.Drawing.Point(8, 36);
				this.label2.Name = "label2";
				this.label2.Size = new System.Drawing.Size(88, 20);
				this.label2.TabIndex = 2;
				this.label2.Text = "Description:";
				// 
				// RoleDescriptionTB
				// 
				this.RoleDescriptionTB.Location = new System.Drawing.Point(96, 36);
				this.RoleDescriptionTB.Multiline = true;
				this.RoleDescriptionTB.Name = "RoleDescriptionTB";
				this.RoleDescriptionTB.Size = new System.Drawing.Size(392, 40);
				this.RoleDescriptionTB.TabIndex = 3;
				this.RoleDescriptionTB.Text = "";
				// 
				// AllowAllPlanesCB
				// 
				this.AllowAllPlanesCB.Location = new System.Drawing.Point(8, 84);
				this.AllowAllPlanesCB.Name = "AllowAllPlanesCB";
				this.AllowAllPlanesCB.Size = new System.Drawing.Size(184, 20);
				this.AllowAllPlanesCB.TabIndex = 4;
				this.AllowAllPlanesCB.Text = "Allow all planes";
				// 
				// label3
				// 
				this.label3.Location = new System.Drawing.Point(200, 84);
				this.label3.Name = "label3";
				this.label3.Size = new System.Drawing.Size(88, 20);
				this.label3.TabIndex = 5;
				this.label3.Text = "Default plane:";
				// 
				// DefaultPlaneCB
				// 
				this.DefaultPlaneCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
				this.DefaultPlaneCB.Location = new System.Drawing.Point(296, 84);
				this.DefaultPlaneCB.Name = "DefaultPlaneCB";
				this.DefaultPlaneCB.Size = new System.Drawing.Size(192, 21);
				this.DefaultPlaneCB.TabIndex = 6;
				// 
				// PlanesList
				// 
				this.PlanesList.CheckOnClick = true;
				this.PlanesList.Location = new System.Drawing.Point(8, 112);
				this.PlanesList.Name = "PlanesList";
				this.PlanesList.Size = new System.Drawing.Size(480, 79);
				this.PlanesList.TabIndex = 7;
				// 
				// AllowAllWeaponsCB
				// 
				this.AllowAllWeaponsCB.Location = new System.Drawing.Point(8, 200);
				this.AllowAllWeaponsCB.Name = "AllowAllWeaponsCB";
				this.AllowAllWeaponsCB.Size = new System.Drawing.Size(184, 20);
				this.AllowAllWeaponsCB.TabIndex = 8;
				this.AllowAllWeaponsCB.Text = "Allow all weapons";
				// 
				// AllowNoWeaponCB
				// 
				this.AllowNoWeaponCB.Location = new System.Drawing.Point(192, 200);
				this.AllowNoWeaponCB.Name = "AllowNoWeaponCB";
				this.AllowNoWeaponCB.Size = new System.Drawing.Size(128, 20);
				this.AllowNoWeaponCB.TabIndex = 9;
				this.AllowNoWeaponCB.Text = "Allow no weapon";
				// 
				// label4
				// 
				this.label4.Location = new System.Drawing.Point(320, 200);
				this.label4.Name = "label4";
				this.label4.Size = new System.Drawing.Size(48, 20);
				this.label4.TabIndex = 10;
				this.label4.Text = "Default:";
				// 
				// DefaultWeaponTB
				// 
				this.DefaultWeaponTB.Location = new System.Drawing.Point(368, 200);
				this.DefaultWeaponTB.Name = "DefaultWeaponTB";
				this.DefaultWeaponTB.Size = new System.Drawing.Size(120, 20);
				this.DefaultWeaponTB.TabIndex = 11;
				this.DefaultWeaponTB.Text = "";
				// 
				// WeaponsEditor
				// 
				this.WeaponsEditor.Location = new System.Drawing.Point(8, 224);
				this.WeaponsEditor.Name = "WeaponsEditor";
				this.WeaponsEditor.Size = new System.Drawing.Size(480, 80);
				this.WeaponsEditor.TabIndex = 12;
				// 
				// AllowAllAlternateCB
				// 
				this.AllowAllAlternateCB.Location = new System.Drawing.Point(8, 312);
				this.AllowAllAlternateCB.Name = "AllowAllAlternateCB";
				this.AllowAllAlternateCB.Size = new System.Drawing.Size(184, 20);
				this.AllowAllAlternateCB.TabIndex = 13;
				this.AllowAllAlternateCB.Text = "Allow all alternate weapons";
				// 
				// AllowNoAlternateCB
				// 
				this.AllowNoAlternateCB.Location = new System.Drawing.Point(192, 312);
				this.AllowNoAlternateCB.Name = "AllowNoAlternateCB";
				this.AllowNoAlternateCB.Size = new System.Drawing.Size(128, 20);
				this.AllowNoAlternateCB.TabIndex = 14;
				this.AllowNoAlternateCB.Text = "Allow no alternate";
				// 
				// label5
				// 
				this.label5.Location = new System.Drawing.Point(320, 312);
				this.label5.Name = "label5";
				this.label5.Size = new System.Drawing.Size(48, 20);
				this.label5.TabIndex = 15;
				this.label5.Text = "Default:";
				// 
				// DefaultAlternateTB
				// 
				this.DefaultAlternateTB.Location = new System.Drawing.Point(368, 312);
				this.DefaultAlternateTB.Name = "DefaultAlternateTB";
				this.DefaultAlternateTB.Size = new System.Drawing.Size(120, 20);
				this.DefaultAlternateTB.TabIndex = 16;
				this.DefaultAlternateTB.Text = "";
				// 
				// AlternateEditor
				// 
				this.AlternateEditor.Location = new System.Drawing.Point(8, 336);
				this.AlternateEditor.Name = "AlternateEditor";
				this.AlternateEditor.Size = new System.Drawing.Size(480, 80);
				this.AlternateEditor.TabIndex = 17;
				// 
				// PlayerPage
				// 
				this.Controls.AddRange(new System.Windows.Forms.Control[] {
																			  this.AlternateEditor,
																			  this.DefaultAlternateTB,
																			  this.label5,
																			  this.AllowNoAlternateCB,
																			  this.AllowAllAlternateCB,
																			  this.WeaponsEditor,
																			  this.DefaultWeaponTB,
																			  this.label4,
																			  this.AllowNoWeaponCB,
																			  this.AllowAllWeaponsCB,
																			  this.PlanesList,
																			  this.DefaultPlaneCB,
																			  this.label3,
																			  this.AllowAllPlanesCB,
																			  this.RoleDescriptionTB,
																			  this.label2,
																			  this.RoleNameTB,
																			  this.label1});
				this.ResumeLayout(false);
			}
			#endregion
		}
	}
}
