/*
 * A dialog that keeps a list of saved random seeds for one plant and lets the user choose which
 * seed the plant currently uses. The constructor fills the list from the plant's seed container.
 * Add stores the plant's current seed, Remove drops the selected one, and Refresh asks the plant
 * for a new current seed. Picking a list entry makes that seed current. Refresh and picking a seed
 * call Owner.Refresh to redraw the owning view, so the dialog must be shown with an owner set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class PLANTInstanceEditor : System.Windows.Forms.Form
	{
		PLANTPlant m_kEditorPlant;
		public PLANTPlant EditorPlant { get { return m_kEditorPlant; } }

		private System.Windows.Forms.ListBox InstanceList;
		private System.Windows.Forms.Button AddSeedButton;
		private System.Windows.Forms.Label CurrentSeedLabel;
		private System.Windows.Forms.Button RemoveSeedButton;
		private System.Windows.Forms.Button RefreshPlantButton;

		private System.ComponentModel.Container components = null;

		public PLANTInstanceEditor(PLANTPlant kPlant)
		{
			InitializeComponent();
			m_kEditorPlant = kPlant;
			// The label is set here and again after each seed change, so it always shows the
			// plant's RandomSeed.
			CurrentSeedLabel.Text = "Current Seed: " + m_kEditorPlant.RandomSeed.ToString();
			foreach ( PLANTPlant.PlantSeedWrapper kSeed in m_kEditorPlant.SeedContainer ) 
				InstanceList.Items.Add(kSeed.Seed);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.InstanceList = new System.Windows.Forms.ListBox();
			this.AddSeedButton = new System.Windows.Forms.Button();
			this.CurrentSeedLabel = new System.Windows.Forms.Label();
			this.RemoveSeedButton = new System.Windows.Forms.Button();
			this.RefreshPlantButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// InstanceList
			// 
			this.InstanceList.Location = new System.Drawing.Point(8, 8);
			this.InstanceList.Name = "InstanceList";
			this.InstanceList.Size = new System.Drawing.Size(312, 212);
			this.InstanceList.TabIndex = 0;
			this.InstanceList.SelectedIndexChanged += new System.EventHandler(this.InstanceList_SelectedIndexChanged);
			// 
			// AddSeedButton
			// 
			this.AddSeedButton.Location = new System.Drawing.Point(8, 256);
			this.AddSeedButton.Name = "AddSeedButton";
			this.AddSeedButton.Size = new System.Drawing.Size(104, 23);
			this.AddSeedButton.TabIndex = 1;
			this.AddSeedButton.Text = "Add Current Seed";
			this.AddSeedButton.Click += new System.EventHandler(this.AddSeedButton_Click);
			// 
			// CurrentSeedLabel
			// 
			this.CurrentSeedLabel.Location = new System.Drawing.Point(16, 224);
			this.CurrentSeedLabel.Name = "CurrentSeedLabel";
			this.CurrentSeedLabel.Size = new System.Drawing.Size(288, 23);
			this.CurrentSeedLabel.TabIndex = 2;
			this.CurrentSeedLabel.Text = "Current Seed:";
			// 
			// RemoveSeedButton
			// 
			this.RemoveSeedButton.Location = new System.Drawing.Point(128, 256);
			this.RemoveSeedButton.Name = "RemoveSeedButton";
			this.RemoveSeedButton.Size = new System.Drawing.Size(88, 23);
			this.RemoveSeedButton.TabIndex = 3;
			this.RemoveSeedButton.Text = "Remove Seed";
			this.RemoveSeedButton.Click += new System.EventHandler(this.RemoveSeedButton_Click);
			// 
			// RefreshPlantButton
			// 
			this.RefreshPlantButton.Location = new System.Drawing.Point(232, 256);
			this.RefreshPlantButton.Name = "RefreshPlantButton";
			this.RefreshPlantButton.Size = new System.Drawing.Size(88, 23);
			this.RefreshPlantButton.TabIndex = 4;
			this.RefreshPlantButton.Text = "Refresh Plant";
			this.RefreshPlantButton.Click += new System.EventHandler(this.RefreshPlantButton_Click);
			// 
			// PLANTInstanceEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 285);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.RefreshPlantButton,
																		  this.RemoveSeedButton,
																		  this.CurrentSeedLabel,
																		  this.AddSeedButton,
																		  this.InstanceList});
			this.Name = "PLANTInstanceEditor";
			this.Text = "Instance Editor";
			this.ResumeLayout(false);

		}

		private void AddSeedButton_Click(object sender, EventArgs e) {
			// AddRandomSeed returns false for a seed already stored, so a duplicate is reported
			// and not added to the list.
			if ( m_kEditorPlant.AddRandomSeed(m_kEditorPlant.RandomSeed) )
				InstanceList.Items.Add(m_kEditorPlant.RandomSeed);
			else
				MessageBox.Show(this, "Random seed already in instance list.", "Error");
		}

		private void RemoveSeedButton_Click(object sender, EventArgs e) {
			if ( InstanceList.SelectedIndex > -1 ) {
				// The cast requires each list item to be a boxed int, as added by the constructor
				// and Add.
				int iSeed = (int)InstanceList.SelectedItem;
				// The list entry and the plant's stored seed are both removed, so they stay in
				// step.
				InstanceList.Items.RemoveAt(InstanceList.SelectedIndex);
				m_kEditorPlant.RemoveRandomSeed(iSeed);
			}
		}

		private void RefreshPlantButton_Click(object sender, EventArgs e) {
			m_kEditorPlant.RefreshRandomSeed();
			CurrentSeedLabel.Text = "Current Seed: " + m_kEditorPlant.RandomSeed.ToString();
			// cause the main view to refresh
			Owner.Refresh();
		}

		private void InstanceList_SelectedIndexChanged(object sender, EventArgs e) {
			if ( InstanceList.SelectedIndex > -1 ) {
				int iSeed = (int)InstanceList.SelectedItem;
				// Reselecting the seed already in use does nothing, which avoids a needless redraw
				// of the owner.
				if ( m_kEditorPlant.RandomSeed != iSeed ) {
					m_kEditorPlant.RandomSeed = iSeed;
					CurrentSeedLabel.Text = "Current Seed: " + m_kEditorPlant.RandomSeed.ToString();
					// cause the main view to refresh
					Owner.Refresh();
				}
			}
		}
	}
}
