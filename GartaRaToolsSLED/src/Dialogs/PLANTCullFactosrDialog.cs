/*
 * Modal editor for two numeric plant values, loaded into spin boxes on construction and written
 * back only on OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits a plant's far cull distance and maximum height. Their setters do not reach the
	/// renderer, so OK sends the whole plant once; Cancel leaves the plant untouched.
	/// </summary>
	public class PLANTCullFactosrDialog : System.Windows.Forms.Form
	{
		private PLANTPlant m_kPlant;

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown FarCullDistance;
		private System.Windows.Forms.NumericUpDown MaxHeight;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private System.ComponentModel.Container components = null;

		public PLANTCullFactosrDialog(PLANTPlant kPlant)
		{
			InitializeComponent();
			m_kPlant = kPlant;
			// Assigning Value throws unless the plant's value lies within the boxes' range of 0 to
			// 1000000, so the plant must already hold values inside it.
			FarCullDistance.Value = (decimal)m_kPlant.FarCullDistance;
			MaxHeight.Value = (decimal)m_kPlant.MaxHeight;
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

		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.FarCullDistance = new System.Windows.Forms.NumericUpDown();
			this.MaxHeight = new System.Windows.Forms.NumericUpDown();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.FarCullDistance)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.MaxHeight)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(112, 23);
			this.label1.Text = "Far Cull Distance:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 42);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(112, 23);
			this.label2.Text = "Max Height:";
			// 
			// FarCullDistance
			// 
			this.FarCullDistance.DecimalPlaces = 2;
			this.FarCullDistance.Location = new System.Drawing.Point(120, 8);
			this.FarCullDistance.Maximum = new decimal(1000000);
			this.FarCullDistance.Name = "FarCullDistance";
			this.FarCullDistance.Size = new System.Drawing.Size(112, 20);
			this.FarCullDistance.TabIndex = 0;
			// 
			// MaxHeight
			// 
			this.MaxHeight.DecimalPlaces = 2;
			this.MaxHeight.Location = new System.Drawing.Point(120, 40);
			this.MaxHeight.Maximum = new decimal(1000000);
			this.MaxHeight.Name = "MaxHeight";
			this.MaxHeight.Size = new System.Drawing.Size(112, 20);
			this.MaxHeight.TabIndex = 1;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(72, 72);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(157, 72);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// PLANTCullFactosrDialog
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(240, 103);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.label1,
																		  this.FarCullDistance,
																		  this.label2,
																		  this.MaxHeight,
																		  this.ButtonOk,
																		  this.ButtonCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PLANTCullFactosrDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Cull Values";
			((System.ComponentModel.ISupportInitialize)(this.FarCullDistance)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.MaxHeight)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			m_kPlant.FarCullDistance = (float)FarCullDistance.Value;
			m_kPlant.MaxHeight = (float)MaxHeight.Value;
			// UpdateRemote comes after both assignments; calling it earlier would send a
			// half-updated plant.
			m_kPlant.UpdateRemote();

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
