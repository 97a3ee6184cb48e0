/*
 * Lists a terrain's vegetation layers and lets the user add, edit or remove them. The constructor
 * fills the list box from the terrain's VegetationLayers. Each handler then changes the list box
 * and that collection together, so both keep the same layers. Adding calls CreateRemote only after
 * the edit dialog returns OK. Removing asks for confirmation and calls DestroyRemote after the
 * layer leaves both collections.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Common.Controls;

#endregion

namespace GartaRa.Tools.SLED.Dialogs
{
	public class VegetationLayerManager : System.Windows.Forms.Form
	{
		public Terrain Terrain
		{
			get
			{
				return m_kTerrain;
			}
		}

		private System.ComponentModel.Container components = null;

		public VegetationLayerManager(Terrain kTerrain)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_kTerrain = kTerrain;

			foreach(HabitatVegetationLayer kLayer in m_kTerrain.VegetationLayers)
			{
				VegetationLayerList.Items.Add(kLayer);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.RemoveButton = new System.Windows.Forms.Button();
			this.EditButton = new System.Windows.Forms.Button();
			this.AddButton = new System.Windows.Forms.Button();
			this.VegetationLayerList = new System.Windows.Forms.ListBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.RemoveButton,
																				 this.EditButton,
																				 this.AddButton});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 245);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(248, 56);
			this.panel1.TabIndex = 1;
			// 
			// RemoveButton
			// 
			this.RemoveButton.Location = new System.Drawing.Point(168, 16);
			this.RemoveButton.Name = "RemoveButton";
			this.RemoveButton.TabIndex = 2;
			this.RemoveButton.Text = "Remove";
			this.RemoveButton.Click += new System.EventHandler(this.RemoveButton_Click);
			// 
			// EditButton
			// 
			this.EditButton.Location = new System.Drawing.Point(88, 16);
			this.EditButton.Name = "EditButton";
			this.EditButton.TabIndex = 1;
			this.EditButton.Text = "Edit...";
			this.EditButton.Click += new System.EventHandler(this.EditButton_Click);
			// 
			// AddButton
			// 
			this.AddButton.Location = new System.Drawing.Point(8, 16);
			this.AddButton.Name = "AddButton";
			this.AddButton.TabIndex = 0;
			this.AddButton.Text = "Add...";
			this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
			// 
			// VegetationLayerList
			// 
			this.VegetationLayerList.Name = "VegetationLayerList";
			this.VegetationLayerList.Size = new System.Drawing.Size(336, 238);
			this.VegetationLayerList.TabIndex = 2;
			// 
			// VegetationLayerEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(248, 301);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.VegetationLayerList,
																		  this.panel1});
			this.Name = "VegetationLayerEditor";
			this.Text = "VegetationLayerEditor";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void AddButton_Click(object sender, System.EventArgs e)
		{
			HabitatVegetationLayer kLayer = new HabitatVegetationLayer();
			VegetationEditDialog kDlg = new VegetationEditDialog(kLayer);
			// If the dialog is cancelled, the new layer is dropped: it is never created remotely
			// or added anywhere.
			if (kDlg.ShowDialog(this) == DialogResult.OK)
			{
				kLayer.CreateRemote();
				m_kTerrain.VegetationLayers.Add(kLayer);
				VegetationLayerList.Items.Add(kLayer);
			}		
		}

		private void EditButton_Click(object sender, System.EventArgs e)
		{
			if (VegetationLayerList.SelectedItem != null)
			{
				HabitatVegetationLayer kLayer = (HabitatVegetationLayer) VegetationLayerList.SelectedItem;
				VegetationEditDialog kDlg = new VegetationEditDialog(kLayer);
				if (kDlg.ShowDialog(this) == DialogResult.OK)
				{
					// Removing the same object and putting it back at its index makes the list box
					// redraw it, so changed display text appears. The selection is then restored.
					int iIndex = VegetationLayerList.SelectedIndex;
					VegetationLayerList.Items.RemoveAt(iIndex);
					VegetationLayerList.Items.Insert(iIndex, kLayer);
					VegetationLayerList.SelectedIndex = iIndex;
				}
			}		
		}

		private void RemoveButton_Click(object sender, System.EventArgs e)
		{
			if (VegetationLayerList.SelectedItem != null)
			{
				if (System.Windows.Forms.MessageBox.Show(this, "All placement data for this layer will be lost! Are you sure?", "Warning", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					HabitatVegetationLayer kLayer = (HabitatVegetationLayer) VegetationLayerList.SelectedItem;
					VegetationLayerList.Items.Remove(kLayer);
					// The layer is removed from the terrain before DestroyRemote is called.
					Terrain.VegetationLayers.Remove(kLayer);
					kLayer.DestroyRemote();
				}
			}		
		}

		/// <summary>
		/// Set once in the constructor. Every layer change here goes into this terrain's
		/// collection.
		/// </summary>
		private Terrain					m_kTerrain;

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button AddButton;
		private System.Windows.Forms.Button EditButton;
		private System.Windows.Forms.Button RemoveButton;
		private System.Windows.Forms.ListBox VegetationLayerList;
	}
}
