/*
 * The list mirrors the document's airfields, and every control writes straight into the selected
 * airfield, with no apply step. Setting Document rewires the RemovingTraitHolder subscription,
 * refills the list and calls LoadAirfield. LoadAirfield fills the detail controls under m_bLoading
 * so their change events do not write back. Deleting objects elsewhere reaches
 * OnRemovingTraitHolder, which strips them from every airfield.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Widgets;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Creates, renames and deletes the document's airfields, and edits the selected one: the
	/// object it is bound to, its teams and its waypoints, which are dropped in from Mission
	/// Objects and exported in list order.
	/// </summary>
	public class AirfieldsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel NamePanel;
		private System.Windows.Forms.TextBox textName;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.Button buttonRename;
		private System.Windows.Forms.ListBox AirfieldList;
		private System.Windows.Forms.Panel DetailPanel;
		private System.Windows.Forms.ComboBox BoundObject;
		private System.Windows.Forms.CheckBox Team1;
		private System.Windows.Forms.CheckBox Team2;
		private System.Windows.Forms.CheckBox Team3;
		private System.Windows.Forms.CheckBox Team4;
		private System.Windows.Forms.Label WaypointLabel;
		private System.Windows.Forms.ListBox WaypointList;

		/// <summary>
		/// The combo entry that stands for no bound object.
		/// </summary>
		private const string NoObject = "(none)";

		private SLEDDoc m_kDocument = null;

		/// <summary>
		/// Set while the controls are filled from the airfield, so their change events write
		/// nothing back.
		/// </summary>
		private bool m_bLoading = false;

		/// <summary>
		/// Kept so the same instance is added to one document and removed from it when the document
		/// changes.
		/// </summary>
		private TraitHolderEventHandler m_kRemovingHandler;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public AirfieldsDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_kRemovingHandler = new TraitHolderEventHandler(OnRemovingTraitHolder);
			// Document switches in the palette manager arrive here and replace the edited
			// document.
			MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChanged);
			// Starting with no document disables the whole form until one arrives.
			Document = null;
		}

		private void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
		{
			Document = e.document;
		}

		public SLEDDoc Document
		{
			get { return m_kDocument; }
			set
			{
				if (m_kDocument != null)
				{
					m_kDocument.RemovingTraitHolder -= m_kRemovingHandler;
				}

				m_kDocument = value;
				// Refilling leaves no item selected, so LoadAirfield below empties and disables
				// the details after every document change.
				AirfieldList.Items.Clear();
				Enabled = (m_kDocument != null);

				if (m_kDocument != null)
				{
					m_kDocument.RemovingTraitHolder += m_kRemovingHandler;
					foreach (Airfield a in m_kDocument.Airfields)
					{
						AirfieldList.Items.Add(a);
					}
				}

				LoadAirfield();
			}
		}

		/// <summary>
		/// The selected airfield, or null.
		/// </summary>
		private Airfield ActiveAirfield
		{
			get { return (Airfield)AirfieldList.SelectedItem; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.NamePanel = new System.Windows.Forms.Panel();
			this.textName = new System.Windows.Forms.TextBox();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonRename = new System.Windows.Forms.Button();
			this.AirfieldList = new System.Windows.Forms.ListBox();
			this.DetailPanel = new System.Windows.Forms.Panel();
			this.BoundObject = new System.Windows.Forms.ComboBox();
			this.Team1 = new System.Windows.Forms.CheckBox();
			this.Team2 = new System.Windows.Forms.CheckBox();
			this.Team3 = new System.Windows.Forms.CheckBox();
			this.Team4 = new System.Windows.Forms.CheckBox();
			this.WaypointLabel = new System.Windows.Forms.Label();
			this.WaypointList = new System.Windows.Forms.ListBox();
			this.NamePanel.SuspendLayout();
			this.DetailPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// NamePanel
			// 
			this.NamePanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.textName,
																					this.buttonRename,
																					this.buttonNew});
			this.NamePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.NamePanel.Name = "NamePanel";
			this.NamePanel.Size = new System.Drawing.Size(168, 23);
			this.NamePanel.TabIndex = 0;
			// 
			// textName
			// 
			this.textName.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textName.Name = "textName";
			this.textName.Size = new System.Drawing.Size(56, 20);
			this.textName.TabIndex = 0;
			this.textName.Text = "";
			// 
			// buttonNew
			// 
			this.buttonNew.Dock = System.Windows.Forms.DockStyle.Right;
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(48, 23);
			this.buttonNew.TabIndex = 1;
			this.buttonNew.Text = "New";
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// buttonRename
			// 
			this.buttonRename.Dock = System.Windows.Forms.DockStyle.Right;
			this.buttonRename.Name = "buttonRename";
			this.buttonRename.Size = new System.Drawing.Size(64, 23);
			this.buttonRename.TabIndex = 2;
			this.buttonRename.Text = "Rename";
			this.buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
			// 
			// AirfieldList
			// 
			this.AirfieldList.Dock = System.Windows.Forms.DockStyle.Top;
			this.AirfieldList.IntegralHeight = false;
			this.AirfieldList.Name = "AirfieldList";
			this.AirfieldList.Size = new System.Drawing.Size(168, 80);
			this.AirfieldList.TabIndex = 1;
			this.AirfieldList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AirfieldList_KeyDown);
			this.AirfieldList.SelectedIndexChanged += new System.EventHandler(this.AirfieldList_SelectedIndexChanged);
			// 
			// DetailPanel
			// 
			this.DetailPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.BoundObject,
																					  this.Team1,
																					  this.Team2,
																					  this.Team3,
																					  this.Team4});
			this.DetailPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.DetailPanel.Name = "DetailPanel";
			this.DetailPanel.Size = new System.Drawing.Size(168, 72);
			this.DetailPanel.TabIndex = 2;
			// 
			// BoundObject
			// 
			this.BoundObject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.BoundObject.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.BoundObject.Location = new System.Drawing.Point(4, 4);
			this.BoundObject.Name = "BoundObject";
			this.BoundObject.Size = new System.Drawing.Size(160, 21);
			this.BoundObject.Sorted = true;
			this.BoundObject.TabIndex = 0;
			this.BoundObject.DropDown += new System.EventHandler(this.BoundObject_DropDown);
			this.BoundObject.SelectedIndexChanged += new System.EventHandler(this.BoundObject_SelectedIndexChanged);
			// 
			// Team1
			// 
			this.Team1.Location = new System.Drawing.Point(4, 28);
			this.Team1.Name = "Team1";
			this.Team1.Size = new System.Drawing.Size(76, 20);
			this.Team1.TabIndex = 1;
			this.Team1.Text = "Team 1";
			this.Team1.CheckedChanged += new System.EventHandler(this.Team_CheckedChanged);
			// 
			// Team2
			// 
			this.Team2.Location = new System.Drawing.Point(84, 28);
			this.Team2.Name = "Team2";
			this.Team2.Size = new System.Drawing.Size(76, 20);
			this.Team2.TabIndex = 2;
			this.Team2.Text = "Team 2";
			this.Team2.CheckedChanged += new System.EventHandler(this.Team_CheckedChanged);
			// 
			// Team3
			// 
			this.Team3.Location = new System.Drawing.Point(4, 48);
			this.Team3.Name = "Team3";
			this.Team3.Size = new System.Drawing.Size(76, 20);
			this.Team3.TabIndex = 3;
			this.Team3.Text = "Team 3";
			this.Team3.CheckedChanged += new System.EventHandler(this.Team_CheckedChanged);
			// 
			// Team4
			// 
			this.Team4.Location = new System.Drawing.Point(84, 48);
			this.Team4.Name = "Team4";
			this.Team4.Size = new System.Drawing.Size(76, 20);
			this.Team4.TabIndex = 4;
			this.Team4.Text = "Team 4";
			this.Team4.CheckedChanged += new System.EventHandler(this.Team_CheckedChanged);
			// 
			// WaypointLabel
			// 
			this.WaypointLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.WaypointLabel.Name = "WaypointLabel";
			this.WaypointLabel.Size = new System.Drawing.Size(168, 16);
			this.WaypointLabel.Text = "Waypoints:";
			// 
			// WaypointList
			// 
			this.WaypointList.AllowDrop = true;
			this.WaypointList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WaypointList.IntegralHeight = false;
			this.WaypointList.Name = "WaypointList";
			this.WaypointList.Size = new System.Drawing.Size(168, 200);
			this.WaypointList.TabIndex = 3;
			this.WaypointList.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WaypointList_KeyDown);
			this.WaypointList.DragDrop += new System.Windows.Forms.DragEventHandler(this.WaypointList_DragDrop);
			this.WaypointList.DragOver += new System.Windows.Forms.DragEventHandler(this.WaypointList_DragOver);
			// 
			// AirfieldsDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(168, 388);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.WaypointList,
																		  this.WaypointLabel,
																		  this.DetailPanel,
																		  this.AirfieldList,
																		  this.NamePanel});
			this.Name = "AirfieldsDlg";
			this.Text = "Airfields";
			this.NamePanel.ResumeLayout(false);
			this.DetailPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the detail controls and the waypoint list from the selected airfield; with none
		/// selected they are emptied and disabled.
		/// </summary>
		private void LoadAirfield()
		{
			Airfield a = ActiveAirfield;

			// Set before any control changes. Setting Team1 alone fires Team_CheckedChanged, which
			// copies all four boxes and would write the old Team2 to Team4 values into the
			// airfield before they are loaded.
			m_bLoading = true;
			DetailPanel.Enabled = (a != null);
			WaypointList.Enabled = (a != null);
			WaypointList.Items.Clear();
			BoundObject.Items.Clear();

			if (a != null)
			{
				// With no airfield selected, the name box keeps its last text, so it can still be
				// used for New.
				textName.Text = a.Name;
				FillBoundObjects();
				Team1.Checked = a.Team1;
				Team2.Checked = a.Team2;
				Team3.Checked = a.Team3;
				Team4.Checked = a.Team4;

				foreach (LinkableGameObject o in a.Waypoints)
				{
					WaypointList.Items.Add(o);
				}
			}
			m_bLoading = false;
		}

		/// <summary>
		/// Lists every object of the world, and selects the airfield's bound object.
		/// </summary>
		private void FillBoundObjects()
		{
			// Needs a selected airfield and a document. LoadAirfield checks the first, and the
			// combo sits in DetailPanel, which is disabled without a selection. Callers set
			// m_bLoading because changing the selection here fires SelectedIndexChanged.
			BoundObject.Items.Clear();
			BoundObject.Items.Add(NoObject);
			foreach (GameObject o in m_kDocument.World.Objects)
			{
				BoundObject.Items.Add(o);
			}

			if (ActiveAirfield.BoundObject != null)
			{
				BoundObject.SelectedItem = ActiveAirfield.BoundObject;
			}
			else
			{
				BoundObject.SelectedItem = NoObject;
			}
		}

		/// <summary>
		/// Names are saved and looked up by name through an XPath that quotes them with ', so they
		/// must be non-empty, unique and free of that character.
		/// </summary>
		private bool IsValidName(string sName)
		{
			// A non-null result from the name indexer counts as a duplicate, so renaming an
			// airfield to its current name is refused too.
			if (sName.Length == 0 || sName.IndexOf('\'') >= 0 || m_kDocument.Airfields[sName] != null)
			{
				MessageBox.Show(this, "An airfield name must be unique, not empty and without the ' character.", "Airfields");
				return false;
			}
			return true;
		}

		private void buttonNew_Click(object sender, System.EventArgs e)
		{
			// Trimmed first, so a name of only spaces becomes empty and is refused.
			string sName = textName.Text.Trim();
			if (IsValidName(sName))
			{
				Airfield a = new Airfield();
				a.Name = sName;
				m_kDocument.Airfields.Add(a);
				AirfieldList.Items.Add(a);
				// Selecting the new item fires SelectedIndexChanged, which loads it into the
				// details.
				AirfieldList.SelectedItem = a;
			}
		}

		private void buttonRename_Click(object sender, System.EventArgs e)
		{
			string sName = textName.Text.Trim();
			if (ActiveAirfield != null && IsValidName(sName))
			{
				ActiveAirfield.Name = sName;
				// Setting the item again redraws its text.
				AirfieldList.Items[AirfieldList.SelectedIndex] = ActiveAirfield;
			}
		}

		private void AirfieldList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Logic parameters that name a deleted airfield keep it and export it as id 0.
			if (e.KeyCode == Keys.Delete && ActiveAirfield != null)
			{
				// The document entry goes first, because ActiveAirfield reads the list's
				// selection, which removing the list item ends.
				m_kDocument.Airfields.Remove(ActiveAirfield);
				AirfieldList.Items.Remove(ActiveAirfield);
			}
		}

		private void AirfieldList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LoadAirfield();
		}

		/// <summary>
		/// Refilled on every drop-down, so objects created since the airfield was selected are
		/// listed too.
		/// </summary>
		private void BoundObject_DropDown(object sender, System.EventArgs e)
		{
			// Refilling changes the combo's selection, which would otherwise rewrite the
			// airfield's bound object.
			m_bLoading = true;
			FillBoundObjects();
			m_bLoading = false;
		}

		private void BoundObject_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				// The "(none)" entry is a string, so the cast gives null and unbinds the airfield.
				ActiveAirfield.BoundObject = BoundObject.SelectedItem as GameObject;
			}
		}

		private void Team_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!m_bLoading)
			{
				// One handler serves all four boxes, so it copies every box instead of reading the
				// sender.
				ActiveAirfield.Team1 = Team1.Checked;
				ActiveAirfield.Team2 = Team2.Checked;
				ActiveAirfield.Team3 = Team3.Checked;
				ActiveAirfield.Team4 = Team4.Checked;
			}
		}

		/// <summary>
		/// Accepts waypoints that the airfield does not hold yet.
		/// </summary>
		private void WaypointList_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			ITraitHolder th = TraitHolderUtils.ExtractTraitHolderFromDragEvent(e);

			// Only LinkableGameObjects with the IsWaypoint trait are accepted, and a holder
			// already listed is refused, so dropping never adds one waypoint twice.
			if (th is LinkableGameObject && th.HasTrait("IsWaypoint") && !WaypointList.Items.Contains(th))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void WaypointList_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			ITraitHolder th = TraitHolderUtils.ExtractTraitHolderFromDragEvent(e);
			// A drop only arrives where DragOver set Copy, so this holder passed those checks. It
			// is appended, so drop order becomes the waypoint order.
			ActiveAirfield.Waypoints.Add(th);
			WaypointList.Items.Add(th);
		}

		private void WaypointList_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete && WaypointList.SelectedItem != null)
			{
				// The airfield is updated first, since both lines read SelectedItem and removing
				// the list item clears it.
				ActiveAirfield.Waypoints.Remove((ITraitHolder)WaypointList.SelectedItem);
				WaypointList.Items.Remove(WaypointList.SelectedItem);
			}
		}

		/// <summary>
		/// Nothing else clears an airfield's references to deleted objects, so removed objects
		/// are dropped from every airfield here.
		/// </summary>
		private void OnRemovingTraitHolder(object sender, TraitHolderEventArgs e)
		{
			foreach (ITraitHolder th in e.TraitHolders)
			{
				// Every airfield is checked, not only the selected one, since any of them may
				// refer to the removed objects.
				foreach (Airfield a in m_kDocument.Airfields)
				{
					if (a.BoundObject == th)
					{
						a.BoundObject = null;
					}
					if (((IList)a.Waypoints).Contains(th))
					{
						a.Waypoints.Remove(th);
					}
				}
			}
			// Reloads the details so the selected airfield no longer shows a removed object.
			LoadAirfield();
		}
	}
}
