/*
 * Shows a tabbed palette of habitat templates, texture masks, road templates and binary-mask
 * layers, and passes each selection on to EnvironmentToolbox.Instance. Habitat templates and
 * binary layers are read from the terrain of the GameWorld set through World. World is set when
 * PaletteManager raises DocumentChanged, and the terrain's TemplateAdded and TemplateRemoved
 * events keep the template list up to date. Texture masks and road templates exist only in their
 * combo boxes: they are loaded from an XML preferences file on Load and written back on Dispose.
 * New templates and binary masks are created remotely with CreateRemote before they are added to
 * the terrain.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using GartaRa;
using GartaRa.Common.Utils;
using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Tesla;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Summary description for HabitatPallete.
	/// </summary>
	public class HabitatPallete : System.Windows.Forms.Form
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Button BinaryEdit;
		private System.Windows.Forms.Button BinaryRemove;
		private System.Windows.Forms.Button BinaryAdd;
		private System.Windows.Forms.ComboBox BinaryLayerList;
		private System.Windows.Forms.Button RoadRemove;
		private System.Windows.Forms.Button RoadEdit;
		private System.Windows.Forms.Button RoadAdd;
		private System.Windows.Forms.ComboBox RoadList;
		private System.Windows.Forms.Button MaskEdit;
		private System.Windows.Forms.Panel MaskPreview;
		private System.Windows.Forms.Button MaskAdd;
		private System.Windows.Forms.ComboBox MaskList;
		private System.Windows.Forms.Button MaskRemove;
		private System.Windows.Forms.ComboBox TemplateList;
		private System.Windows.Forms.Button TemplateEdit;
		private System.Windows.Forms.Button TemplateAdd;
		private System.Windows.Forms.Panel TemplatePreview;
		private System.Windows.Forms.Button TemplateRemove;
		private System.Windows.Forms.TabControl TabPages;
		private System.Windows.Forms.TabPage HabitatTab;
		private System.Windows.Forms.TabPage MaskTab;
		private System.Windows.Forms.TabPage RoadTab;
		private System.Windows.Forms.TabPage BinMaskTab;

		/// <summary>
		/// World whose terrain feeds the template and binary lists; null when no document is open.
		/// </summary>
		private GameWorld m_kWorld = null;

		/// <summary>
		/// the file to use for saving and loading habitat preferences
		/// </summary>
		static string filename_HABITAT_PREFERENCES_FILE = "habitatpreferences.config";
		/// <summary>
		/// The file name is appended to App.AppDataDir with no separator added, so AppDataDir must
		/// already end with one.
		/// </summary>
		static string HABITAT_PREFERENCES_FILE
		{
			get
			{
				return (App.AppDataDir + filename_HABITAT_PREFERENCES_FILE);
			}
		}

		public		HabitatPallete()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Subscribing here lets the palette follow document switches for its whole lifetime;
			// MainForm.theForm must exist before this form is built.
			MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChanged);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// serialize any preferences
			SerializePreferences(HABITAT_PREFERENCES_FILE);

			// Preferences are saved above whether disposing is true or false; only the designer
			// components are released on explicit disposal.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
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
			this.components = new System.ComponentModel.Container();
			this.BinaryLayerList = new System.Windows.Forms.ComboBox();
			this.BinaryEdit = new System.Windows.Forms.Button();
			this.BinaryRemove = new System.Windows.Forms.Button();
			this.BinaryAdd = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.RoadRemove = new System.Windows.Forms.Button();
			this.RoadEdit = new System.Windows.Forms.Button();
			this.RoadAdd = new System.Windows.Forms.Button();
			this.RoadList = new System.Windows.Forms.ComboBox();
			this.MaskEdit = new System.Windows.Forms.Button();
			this.MaskPreview = new System.Windows.Forms.Panel();
			this.MaskAdd = new System.Windows.Forms.Button();
			this.MaskList = new System.Windows.Forms.ComboBox();
			this.MaskRemove = new System.Windows.Forms.Button();
			this.TemplateList = new System.Windows.Forms.ComboBox();
			this.TemplateEdit = new System.Windows.Forms.Button();
			this.TemplateAdd = new System.Windows.Forms.Button();
			this.TemplatePreview = new System.Windows.Forms.Panel();
			this.TemplateRemove = new System.Windows.Forms.Button();
			this.TabPages = new System.Windows.Forms.TabControl();
			this.HabitatTab = new System.Windows.Forms.TabPage();
			this.MaskTab = new System.Windows.Forms.TabPage();
			this.RoadTab = new System.Windows.Forms.TabPage();
			this.BinMaskTab = new System.Windows.Forms.TabPage();
			this.TabPages.SuspendLayout();
			this.HabitatTab.SuspendLayout();
			this.MaskTab.SuspendLayout();
			this.RoadTab.SuspendLayout();
			this.BinMaskTab.SuspendLayout();
			this.SuspendLayout();
			// 
			// BinaryLayerList
			// 
			this.BinaryLayerList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.BinaryLayerList.Location = new System.Drawing.Point(8, 8);
			this.BinaryLayerList.Name = "BinaryLayerList";
			this.BinaryLayerList.Size = new System.Drawing.Size(240, 21);
			this.BinaryLayerList.TabIndex = 0;
			this.BinaryLayerList.SelectedIndexChanged += new System.EventHandler(this.BinaryLayerList_SelectedIndexChanged);
			// 
			// BinaryEdit
			// 
			this.BinaryEdit.Location = new System.Drawing.Point(88, 32);
			this.BinaryEdit.Name = "BinaryEdit";
			this.BinaryEdit.Size = new System.Drawing.Size(80, 23);
			this.BinaryEdit.TabIndex = 1;
			this.BinaryEdit.Text = "Edit...";
			this.BinaryEdit.Click += new System.EventHandler(this.BinaryEdit_Click);
			// 
			// BinaryRemove
			// 
			this.BinaryRemove.Location = new System.Drawing.Point(176, 32);
			this.BinaryRemove.Name = "BinaryRemove";
			this.BinaryRemove.Size = new System.Drawing.Size(72, 23);
			this.BinaryRemove.TabIndex = 1;
			this.BinaryRemove.Text = "Remove";
			this.BinaryRemove.Click += new System.EventHandler(this.BinaryRemove_Click);
			// 
			// BinaryAdd
			// 
			this.BinaryAdd.Location = new System.Drawing.Point(8, 32);
			this.BinaryAdd.Name = "BinaryAdd";
			this.BinaryAdd.Size = new System.Drawing.Size(72, 23);
			this.BinaryAdd.TabIndex = 1;
			this.BinaryAdd.Text = "Add Layer";
			this.BinaryAdd.Click += new System.EventHandler(this.BinaryAdd_Click);
			// 
			// RoadRemove
			// 
			this.RoadRemove.Location = new System.Drawing.Point(176, 40);
			this.RoadRemove.Name = "RoadRemove";
			this.RoadRemove.Size = new System.Drawing.Size(72, 23);
			this.RoadRemove.TabIndex = 1;
			this.RoadRemove.Text = "Remove";
			this.RoadRemove.Click += new System.EventHandler(this.RoadRemove_Click);
			// 
			// RoadEdit
			// 
			this.RoadEdit.Location = new System.Drawing.Point(88, 40);
			this.RoadEdit.Name = "RoadEdit";
			this.RoadEdit.Size = new System.Drawing.Size(80, 23);
			this.RoadEdit.TabIndex = 1;
			this.RoadEdit.Text = "Edit...";
			this.RoadEdit.Click += new System.EventHandler(this.RoadEdit_Click);
			// 
			// RoadAdd
			// 
			this.RoadAdd.Location = new System.Drawing.Point(8, 40);
			this.RoadAdd.Name = "RoadAdd";
			this.RoadAdd.Size = new System.Drawing.Size(72, 23);
			this.RoadAdd.TabIndex = 1;
			this.RoadAdd.Text = "Add...";
			this.RoadAdd.Click += new System.EventHandler(this.RoadAdd_Click);
			// 
			// RoadList
			// 
			this.RoadList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.RoadList.ItemHeight = 13;
			this.RoadList.Location = new System.Drawing.Point(8, 8);
			this.RoadList.Name = "RoadList";
			this.RoadList.Size = new System.Drawing.Size(240, 21);
			this.RoadList.TabIndex = 0;
			this.RoadList.SelectedIndexChanged += new System.EventHandler(this.RoadList_SelectedIndexChanged);
			// 
			// MaskEdit
			// 
			this.MaskEdit.Location = new System.Drawing.Point(136, 40);
			this.MaskEdit.Name = "MaskEdit";
			this.MaskEdit.Size = new System.Drawing.Size(48, 23);
			this.MaskEdit.TabIndex = 4;
			this.MaskEdit.Text = "Edit";
			this.MaskEdit.Click += new System.EventHandler(this.MaskEdit_Click);
			// 
			// MaskPreview
			// 
			this.MaskPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MaskPreview.Location = new System.Drawing.Point(8, 8);
			this.MaskPreview.Name = "MaskPreview";
			this.MaskPreview.Size = new System.Drawing.Size(66, 66);
			this.MaskPreview.TabIndex = 5;
			this.MaskPreview.Paint += new System.Windows.Forms.PaintEventHandler(this.MaskPreview_Paint);
			// 
			// MaskAdd
			// 
			this.MaskAdd.Location = new System.Drawing.Point(80, 40);
			this.MaskAdd.Name = "MaskAdd";
			this.MaskAdd.Size = new System.Drawing.Size(48, 23);
			this.MaskAdd.TabIndex = 7;
			this.MaskAdd.Text = "Add...";
			this.MaskAdd.Click += new System.EventHandler(this.MaskAdd_Click);
			// 
			// MaskList
			// 
			this.MaskList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MaskList.ItemHeight = 13;
			this.MaskList.Location = new System.Drawing.Point(80, 8);
			this.MaskList.Name = "MaskList";
			this.MaskList.Size = new System.Drawing.Size(168, 21);
			this.MaskList.TabIndex = 6;
			this.MaskList.SelectedIndexChanged += new System.EventHandler(this.MaskList_SelectedIndexChanged);
			// 
			// MaskRemove
			// 
			this.MaskRemove.Location = new System.Drawing.Point(192, 40);
			this.MaskRemove.Name = "MaskRemove";
			this.MaskRemove.Size = new System.Drawing.Size(56, 23);
			this.MaskRemove.TabIndex = 9;
			this.MaskRemove.Text = "Remove";
			this.MaskRemove.Click += new System.EventHandler(this.MaskRemove_Click);
			// 
			// TemplateList
			// 
			this.TemplateList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.TemplateList.ItemHeight = 13;
			this.TemplateList.Location = new System.Drawing.Point(80, 8);
			this.TemplateList.Name = "TemplateList";
			this.TemplateList.Size = new System.Drawing.Size(168, 21);
			this.TemplateList.TabIndex = 1;
			this.TemplateList.SelectedIndexChanged += new System.EventHandler(this.TemplateList_SelectedIndexChanged);
			// 
			// TemplateEdit
			// 
			this.TemplateEdit.Location = new System.Drawing.Point(136, 40);
			this.TemplateEdit.Name = "TemplateEdit";
			this.TemplateEdit.Size = new System.Drawing.Size(48, 23);
			this.TemplateEdit.TabIndex = 3;
			this.TemplateEdit.Text = "Edit";
			this.TemplateEdit.Click += new System.EventHandler(this.TemplateEdit_Click);
			// 
			// TemplateAdd
			// 
			this.TemplateAdd.Location = new System.Drawing.Point(80, 40);
			this.TemplateAdd.Name = "TemplateAdd";
			this.TemplateAdd.Size = new System.Drawing.Size(48, 23);
			this.TemplateAdd.TabIndex = 2;
			this.TemplateAdd.Text = "Add...";
			this.TemplateAdd.Click += new System.EventHandler(this.TemplateAdd_Click);
			// 
			// TemplatePreview
			// 
			this.TemplatePreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.TemplatePreview.Location = new System.Drawing.Point(8, 8);
			this.TemplatePreview.Name = "TemplatePreview";
			this.TemplatePreview.Size = new System.Drawing.Size(66, 66);
			this.TemplatePreview.TabIndex = 0;
			this.TemplatePreview.Paint += new System.Windows.Forms.PaintEventHandler(this.TemplatePreview_Paint);
			// 
			// TemplateRemove
			// 
			this.TemplateRemove.Location = new System.Drawing.Point(192, 40);
			this.TemplateRemove.Name = "TemplateRemove";
			this.TemplateRemove.Size = new System.Drawing.Size(56, 23);
			this.TemplateRemove.TabIndex = 4;
			this.TemplateRemove.Text = "Remove";
			this.TemplateRemove.Click += new System.EventHandler(this.TemplateRemove_Click);
			// 
			// TabPages
			// 
			this.TabPages.Controls.AddRange(new System.Windows.Forms.Control[] {
																																					 this.HabitatTab,
																																					 this.MaskTab,
																																					 this.RoadTab,
																																					 this.BinMaskTab});
			this.TabPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TabPages.Name = "TabPages";
			this.TabPages.SelectedIndex = 0;
			this.TabPages.Size = new System.Drawing.Size(352, 157);
			this.TabPages.TabIndex = 20;
			// 
			// HabitatTab
			// 
			this.HabitatTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						this.TemplateEdit,
																																						this.TemplatePreview,
																																						this.TemplateRemove,
																																						this.TemplateAdd,
																																						this.TemplateList});
			this.HabitatTab.Location = new System.Drawing.Point(4, 22);
			this.HabitatTab.Name = "HabitatTab";
			this.HabitatTab.Size = new System.Drawing.Size(344, 131);
			this.HabitatTab.TabIndex = 0;
			this.HabitatTab.Text = "Habitat Templates";
			// 
			// MaskTab
			// 
			this.MaskTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																																					this.MaskEdit,
																																					this.MaskPreview,
																																					this.MaskList,
																																					this.MaskRemove,
																																					this.MaskAdd});
			this.MaskTab.Location = new System.Drawing.Point(4, 22);
			this.MaskTab.Name = "MaskTab";
			this.MaskTab.Size = new System.Drawing.Size(344, 131);
			this.MaskTab.TabIndex = 1;
			this.MaskTab.Text = "Texture Masks";
			// 
			// RoadTab
			// 
			this.RoadTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																																					this.RoadAdd,
																																					this.RoadRemove,
																																					this.RoadList,
																																					this.RoadEdit});
			this.RoadTab.Location = new System.Drawing.Point(4, 22);
			this.RoadTab.Name = "RoadTab";
			this.RoadTab.Size = new System.Drawing.Size(344, 131);
			this.RoadTab.TabIndex = 2;
			this.RoadTab.Text = "Road Templates";
			// 
			// BinMaskTab
			// 
			this.BinMaskTab.Controls.AddRange(new System.Windows.Forms.Control[] {
																																						 this.BinaryAdd,
																																						 this.BinaryEdit,
																																						 this.BinaryRemove,
																																						 this.BinaryLayerList});
			this.BinMaskTab.Location = new System.Drawing.Point(4, 22);
			this.BinMaskTab.Name = "BinMaskTab";
			this.BinMaskTab.Size = new System.Drawing.Size(344, 131);
			this.BinMaskTab.TabIndex = 3;
			this.BinMaskTab.Text = "Bin Masks";
			// 
			// HabitatPallete
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(352, 157);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																 this.TabPages});
			this.Name = "HabitatPallete";
			this.Text = "Templates";
			this.Load += new System.EventHandler(this.HabitatPallete_Load);
			this.TabPages.ResumeLayout(false);
			this.HabitatTab.ResumeLayout(false);
			this.MaskTab.ResumeLayout(false);
			this.RoadTab.ResumeLayout(false);
			this.BinMaskTab.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Setting the world rebuilds the template and binary lists from its terrain; the mask and
		/// road lists are left alone because they hold preferences, not per-world data.
		/// </summary>
		public GameWorld World
		{
			get
			{
				return m_kWorld;
			}
			set
			{
				m_kWorld = value;

				// With a null world or terrain the lists are emptied.
				if (m_kWorld != null && m_kWorld.Terrain != null)
				{
					// These handlers keep TemplateList in step when templates are added to or
					// removed from the terrain by other code, including TemplateAdd_Click.
					m_kWorld.Terrain.TemplateAdded += new HabitatEventHandler(HandleTemplateAdded);
					m_kWorld.Terrain.TemplateRemoved += new HabitatEventHandler(HandleTemplateRemoved);

					
					// Clearing first keeps entries from a previous world from mixing with the new
					// one.
					TemplateList.Items.Clear();
					// repopulate the template list
					foreach (HabitatTemplate kTemplate in m_kWorld.Terrain.HabitatTemplates)
					{
						TemplateList.Items.Add(kTemplate);
					}

					BinaryLayerList.Items.Clear();
					// repopulate the Binary List list
					foreach (HabitatLayer kLayer in m_kWorld.Terrain.HabitatLayers)
					{
						// Only layers with a HabitatBinaryMask are listed, so plain template
						// instances never appear on the Bin Masks tab.
						if(kLayer.Mask is HabitatBinaryMask)
						{
							BinaryLayerList.Items.Add(kLayer);
						}
					}
				}
				else
				{
					// A null world or a world without terrain leaves both terrain-based lists
					// empty.
					TemplateList.Items.Clear();
					BinaryLayerList.Items.Clear();
				}
			}
		}

		private void OnDocumentChanged(object sender, PaletteManager.DocumentChangedEventArgs e)
		{
			if (e.document != null)
			{
				// A closed document (null) clears the lists through the World setter.
				World = e.document.World;
			}
			else
			{
				World = null;
			}
		}

		private void HandleTemplateAdded(object sender, HabitatEventArgs e)
		{
			if (TemplateList.Items.Contains(e.Object) == false)
			{
				// TemplateAdd_Click never adds to the list itself, so the new template appears
				// only through this handler; the Contains check stops the same object being listed
				// twice.
				TemplateList.Items.Add(e.Object);
			}
		}

		private void HandleTemplateRemoved(object sender, HabitatEventArgs e)
		{
			// TemplateRemove_Click drops the list entry before it tells the terrain, so this check
			// lets the event arrive after the item is already gone.
			if (TemplateList.Items.Contains(e.Object) == true)
			{
				TemplateList.Items.Remove(e.Object);
			}
		}

		private void TemplateAdd_Click(object sender, System.EventArgs e)
		{
			// Null or empty names count as a cancelled dialog and nothing is created.
			if (m_kWorld == null || m_kWorld.Terrain == null)
				return;
			HabitatNameDialog kNameDialog = new HabitatNameDialog();
			kNameDialog.ShowDialog(this);

			if (kNameDialog.HabitatName != null &&
				kNameDialog.HabitatName != string.Empty)
			{
				// create a new habitat template, discovering its nature...
				HabitatGroup kHabitat = new HabitatGroup();
				kHabitat.Name = kNameDialog.HabitatName;
				// The group is created and queried remotely first, because the template below
				// wraps it as its Template before the template itself is created remotely.
				kHabitat.CreateRemote();
				kHabitat.QueryRemote();

				HabitatTemplate kTemplate = new HabitatTemplate();
				kTemplate.Name = kNameDialog.HabitatName;
				kTemplate.Template = kHabitat;

				kTemplate.CreateRemote();
				kTemplate.QueryRemote();

				// Adding to the terrain raises TemplateAdded, which puts the template into
				// TemplateList.
				m_kWorld.Terrain.AddTemplate(kTemplate);
			}
		}

		private void TemplateEdit_Click(object sender, System.EventArgs e)
		{
			if (TemplateList.SelectedItem != null)
			{
				HabitatLayer layer = ((HabitatTemplate)TemplateList.SelectedItem).Template;
				// Only group templates can be edited; templates of any other layer type are
				// ignored.
				if (layer is HabitatGroup)
				{
					HabitatEditDialog kEditDialog = new HabitatEditDialog((HabitatGroup)layer);
					kEditDialog.ShowDialog();
				}
			}
		}

		private void TemplateRemove_Click(object sender, System.EventArgs e)
		{
			if (TemplateList.SelectedIndex >= 0)
			{
				HabitatTemplate kTemplate = (HabitatTemplate)TemplateList.SelectedItem;
				// The list entry is removed before the terrain call, while SelectedIndex still
				// points at it.
				TemplateList.Items.RemoveAt(TemplateList.SelectedIndex);
				m_kWorld.Terrain.RemoveTemplate(kTemplate);
			}
		}

		private void TemplateList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The preview is refreshed first so that it repaints for the new selection; clearing
			// the selection does not reset the toolbox.
			TemplatePreview.Refresh();
			if (TemplateList.SelectedItem != null)
			{
				// notify environment toolbox
				EnvironmentToolbox.Instance.SelectedHabitatTemplate = (HabitatTemplate)TemplateList.SelectedItem;
			}
		}

		private void TemplatePreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (TemplateList.SelectedItem != null)
			{
				HabitatLayer layer = ((HabitatTemplate)TemplateList.SelectedItem).Template;
				if (layer != null)
				{
					// Drawn at 1,1 to stay inside the one-pixel border of the 66x66 preview panel.
					layer.DrawHabitatPreview(e.Graphics, 1, 1);
				}
			}
		}

		private void MaskPreview_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (MaskList.SelectedItem != null)
			{
				Image img = ((HabitatTextureMask)MaskList.SelectedItem).Texture;
				if (img != null)
				{
					// A 64x64 image at 1,1 fills the inside of the bordered 66x66 panel exactly.
					e.Graphics.DrawImage(img, 1, 1, 64, 64);

				}
			}
		}

		private void MaskList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			MaskPreview.Refresh();
			if (MaskList.SelectedItem != null)
			{
				EnvironmentToolbox.Instance.SelectedTextureMaskTemplate = (HabitatTextureMask)MaskList.SelectedItem;
			}
		}

		private void MaskRemove_Click(object sender, System.EventArgs e)
		{
			if (MaskList.SelectedItem != null)
			{
				// This removes the mask from the list only; the change is kept when the
				// preferences are next saved.
				MaskList.Items.Remove(MaskList.SelectedItem);
			}
		}

		private void MaskAdd_Click(object sender, System.EventArgs e)
		{
			HabitatTextureMask mask = new HabitatTextureMask();
			HabitatMaskEditDialog kEditDialog = new HabitatMaskEditDialog(mask);
			// The new mask is listed only on OK; on cancel it is dropped.
			if (kEditDialog.ShowDialog(this) == DialogResult.OK)
			{
				MaskList.Items.Add(mask);
			}
		}

		private void MaskEdit_Click(object sender, System.EventArgs e)
		{
			HabitatTextureMask kOldMask = (HabitatTextureMask)MaskList.SelectedItem;
			if (kOldMask != null)
			{
				// The dialog edits a copy of Name, Filename and ClampMode, so cancelling leaves
				// the listed mask unchanged.
				HabitatTextureMask kNewMask = new HabitatTextureMask();
				kNewMask.Name		= kOldMask.Name;
				kNewMask.Filename	= kOldMask.Filename;
				kNewMask.ClampMode	= kOldMask.ClampMode;

				HabitatMaskEditDialog kEditDialog = new HabitatMaskEditDialog(kNewMask);
				if (kEditDialog.ShowDialog(this) == DialogResult.OK)
				{
					// The copy is inserted at the old mask's index and the old one is removed
					// after it, which keeps the position: an old mask at 2 moves to 3 and is
					// removed, leaving the copy at 2.
					MaskList.Items.Insert(MaskList.Items.IndexOf(kOldMask), kNewMask); 
					MaskList.Items.Remove(kOldMask);
					MaskList.SelectedItem = kNewMask;
				}
			}
		}

		private void RoadAdd_Click(object sender, System.EventArgs e)
		{
			RoadTemplate kTemplate = new RoadTemplate();
			RoadTemplateEdit kRoadEdit = new RoadTemplateEdit(kTemplate);
			if (kRoadEdit.ShowDialog(this) == DialogResult.OK)
			{
				// A road template with an empty name is dropped even after OK.
				if (kRoadEdit.Template.Name.Length > 0)
					RoadList.Items.Add(kRoadEdit.Template);
			}
		}

		private void RoadRemove_Click(object sender, System.EventArgs e)
		{
			if (RoadList.SelectedIndex > -1 )
			{
				if (MessageBox.Show(this, "Delete template?", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					RoadList.Items.Remove(RoadList.SelectedItem);
				}
			}
		}

		private void RoadEdit_Click(object sender, System.EventArgs e)
		{
			if (RoadList.SelectedIndex > -1)
			{
				// The dialog edits a copy, so cancelling leaves the listed template as it was.
				RoadTemplate kTemplate = new RoadTemplate((RoadTemplate)RoadList.SelectedItem);
				RoadTemplateEdit kRoadEdit = new RoadTemplateEdit(kTemplate);
				if (kRoadEdit.ShowDialog(this) == DialogResult.OK)
				{
					// remove the old one
					int index = RoadList.SelectedIndex;
					// The index is saved before RemoveAt so that the edited template goes back to
					// the same position.
					RoadList.Items.RemoveAt(index);

					// add the new one
					RoadList.Items.Insert(index,kRoadEdit.Template);
					RoadList.SelectedItem = kRoadEdit.Template;
				}
			}
		}


		private void RoadList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (RoadList.SelectedItem != null)
			{
				EnvironmentToolbox.Instance.SelectedRoadTemplate = (RoadTemplate)RoadList.SelectedItem;
			}
		}

		private void BinaryAdd_Click(object sender, System.EventArgs e)
		{
			// Candidates are templates with no instances, or templates none of whose instances has
			// a binary mask: one with instances [plain, binary] is skipped, one with none is
			// offered.
			if (World == null || World.Terrain == null)
				return;
			HabitatTemplateSelectionDialog kPotentialTemplates = new HabitatTemplateSelectionDialog();
			if(World.Terrain.HabitatTemplates.Count > 0)
			{
				bool bSuccess = false;

				foreach(HabitatTemplate kTemplate in World.Terrain.HabitatTemplates)
				{
					if(kTemplate.Instances.Count > 0)
					{
						bool bAdd = true;
						foreach(HabitatLayer kInstance in kTemplate.Instances)
						{
							if(kInstance.Mask is HabitatBinaryMask)
							{
								bAdd = false;
								break;
							}
						}
						
						if(bAdd)
						{
							bSuccess = true;
							kPotentialTemplates.AddPotentialTemplate(kTemplate);
						}
					}
					else
					{
						kPotentialTemplates.AddPotentialTemplate(kTemplate);
						bSuccess = true;
					}
				}

				if(bSuccess)
				{
					DialogResult eVal = kPotentialTemplates.ShowDialog();
					if(eVal == DialogResult.OK)
					{
						HabitatBinaryMask kMask = new HabitatBinaryMask();
						// Each layer gets its own mask ID, taken from NextFreeMaskID before the
						// mask is created remotely.
						kMask.MaskID = HabitatBinaryMask.NextFreeMaskID;
						kMask.CreateRemote();
						
						HabitatLayer kNewInstance = kPotentialTemplates.SelectedTemplate.Clone();
						// The list shows the ID and the template name, for example "3 - Grass" for
						// mask 3.
						kNewInstance.Name = kMask.MaskID.ToString() + " - " + kPotentialTemplates.SelectedTemplate.Name;
						kNewInstance.Mask = kMask;
						// Setting Layer to MaskID ties the layer to its binary mask.
						kNewInstance.Layer = kMask.MaskID; // this is very important as it links it

						// The layer goes to the terrain and to the list directly, since no layer
						// event updates BinaryLayerList.
						World.Terrain.AddLayer(kNewInstance);
						BinaryLayerList.Items.Add(kNewInstance);
					}
				}
				else
				{
					MessageBox.Show(this, "All templates already have binary masks.", "Error");
				}
			}
			else
			{
				MessageBox.Show(this, "No templates to use for painting.", "Error");
			}
		}

		private void BinaryEdit_Click(object sender, System.EventArgs e)
		{
			if(BinaryLayerList.Items.Count > 0 && BinaryLayerList.SelectedIndex >= 0)
			{
				HabitatMaskBankEditor kEditor = new HabitatMaskBankEditor(World.Terrain, (HabitatLayer)BinaryLayerList.SelectedItem);
				kEditor.ShowDialog(this);
			}
		}

		private void BinaryRemove_Click(object sender, System.EventArgs e)
		{
			if(BinaryLayerList.Items.Count > 0 && BinaryLayerList.SelectedIndex >= 0)
			{
				if(MessageBox.Show(this, "Are you sure you want to remove this layer?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					// The mask's painted data is cleared through TeslaClientSLED by MaskID before
					// the layer leaves the terrain and the list.
					TeslaClientSLED.SLEDInstance.BinaryMaskClear(World.Terrain, ((HabitatBinaryMask)((HabitatLayer)BinaryLayerList.SelectedItem).Mask).MaskID);

					World.Terrain.RemoveLayer((HabitatLayer)BinaryLayerList.SelectedItem);
					BinaryLayerList.Items.Remove(BinaryLayerList.SelectedItem);
				}
			}
		}

		private void BinaryLayerList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(BinaryLayerList.SelectedItem != null)
			{
				// The toolbox receives both the mask ID to paint with and the template object
				// behind the layer.
				EnvironmentToolbox.Instance.SelectedBinaryMaskID = ((HabitatBinaryMask)((HabitatLayer)BinaryLayerList.SelectedItem).Mask).MaskID;
				EnvironmentToolbox.Instance.SelectedBinaryMaskTemplate = ((HabitatLayer)BinaryLayerList.SelectedItem).TemplateObject;
			}
		}

		/// <summary>
		/// Writes a HabitatPreferences root holding Masks/Mask and Roads/Road elements built from
		/// the current list items, replacing any earlier file.
		/// </summary>
		private void SerializePreferences(string kFilename)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("HabitatPreferences");
			doc.AppendChild(root);

			// masks
			XmlElement kMasks = XmlHelper.AppendElement(doc.DocumentElement, "Masks");
			foreach (HabitatTextureMask kMask in MaskList.Items)
			{
				// append this mask as an element
				XmlElement kMaskElement = XmlHelper.AppendElement(kMasks, "Mask");
				kMask.Serialize(kMaskElement);
			}

			// roads
			XmlElement kRoads = XmlHelper.AppendElement(doc.DocumentElement, "Roads");

			foreach (RoadTemplate kTemplate in RoadList.Items)
			{
				XmlElement kElement = XmlHelper.AppendElement(kRoads, "Road");
				kTemplate.Export(kElement);
			}

			doc.Save(kFilename);
		}

		/// <summary>
		/// unserializes the habitat preferences
		/// </summary>
		/// <param name="kFilename">the filename of the preferences to load</param>
		private void UnserializePreferences(string kFilename)
		{
			// A missing file means there are no saved preferences, and both lists stay as they
			// are.
			if (File.Exists(kFilename) == false)
				return;

			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities in the file are not fetched.
			doc.XmlResolver = null;
			doc.Load(kFilename);

			// masks
			XmlElement kMasks = (XmlElement)doc.DocumentElement.SelectSingleNode("Masks");
			// A missing section is skipped; loaded items are added after any entries already in
			// the list.
			if (kMasks != null)
			{
				XmlNodeList maskList = kMasks.SelectNodes("Mask");
				foreach (XmlElement element in maskList)
				{
					HabitatTextureMask kMask = new HabitatTextureMask();
					kMask.Unserialize(element);
					MaskList.Items.Add(kMask);
				}
			}

			// select the first entry if possible
			if (MaskList.Items.Count > 0)
				MaskList.SelectedIndex = 0;

			// roads
			XmlElement kRoads = (XmlElement)doc.DocumentElement.SelectSingleNode("Roads");
			// As with masks, setting SelectedIndex to 0 below raises SelectedIndexChanged, which
			// passes the first road to the toolbox.
			if (kRoads != null)
			{
				XmlNodeList roadList = kRoads.SelectNodes("Road");
				foreach (XmlElement element in roadList)
				{
					RoadTemplate kTemplate = new RoadTemplate();
					kTemplate.Import(element);
					RoadList.Items.Add(kTemplate);
				}
			}

			// select the first entry if possible
			if (RoadList.Items.Count > 0)
				RoadList.SelectedIndex = 0;

			// Repaints the form so the mask preview shows the newly selected first entry.
			Refresh();
		}

		private void HabitatPallete_Load(object sender, System.EventArgs e)
		{
			// Load runs once, when the form is first shown, so preferences are read only once per
			// form instance.
			UnserializePreferences(HABITAT_PREFERENCES_FILE);
		}
	}
}
