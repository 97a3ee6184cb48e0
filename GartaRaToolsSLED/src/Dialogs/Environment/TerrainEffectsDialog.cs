/*
 * Shows one combo box holding the terrain's current large-explosion effect and hands back whatever
 * text the box holds. OK and Cancel close the form only through their DialogResult values, with no
 * checks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Dialogs.Environment
{
	/// <summary>
	/// Picks the effect played for large ground explosions. The caller writes the choice to the
	/// terrain only on OK.
	/// </summary>
	public class TerrainEffectsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox GroundExpLargeCB;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private System.ComponentModel.Container components = null;

		public TerrainEffectsDialog(string sGroundExpLargeEffect)
		{
			InitializeComponent();

			// DustPlume is the value a terrain gets when its file names none.
			GroundExpLargeCB.Items.Add("DustPlume");
			// Setting Text rather than SelectedItem keeps a name that is not in the list, and the
			// editable box passes any typed name back unchanged.
			GroundExpLargeCB.Text = sGroundExpLargeEffect;
		}

		public string SelectedGroundExpLargeEffect
		{
			// Read after the dialog closes; an empty string comes back if the box was cleared.
			get { return GroundExpLargeCB.Text; }
		}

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
			this.label1 = new System.Windows.Forms.Label();
			this.GroundExpLargeCB = new System.Windows.Forms.ComboBox();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(136, 23);
			this.label1.TabIndex = 0;
			this.label1.Text = "Large ground explosion:";
			// 
			// GroundExpLargeCB
			// 
			this.GroundExpLargeCB.Location = new System.Drawing.Point(144, 8);
			this.GroundExpLargeCB.Name = "GroundExpLargeCB";
			this.GroundExpLargeCB.Size = new System.Drawing.Size(144, 21);
			this.GroundExpLargeCB.TabIndex = 1;
			// 
			// ButtonOk
			// 
			this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ButtonOk.Location = new System.Drawing.Point(128, 40);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 40);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// TerrainEffectsDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 71);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.GroundExpLargeCB,
																		  this.label1});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TerrainEffectsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Terrain Effects";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
