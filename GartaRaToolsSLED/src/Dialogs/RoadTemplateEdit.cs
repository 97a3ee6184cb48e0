/*
 * Shows a road template in a property editor with OK and Cancel buttons, and hands the same
 * template back through Template. Cancel only closes the dialog with a Cancel result. OK first
 * releases the template from the editor and then closes with OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Common.Controls;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits a road template through its EditProperty fields. The edits go straight into the
	/// template, so callers pass a new template or a copy and keep it only on OK.
	/// </summary>
	public class RoadTemplateEdit : System.Windows.Forms.Form
	{
		private GartaRa.Common.Controls.PropertyEditor PropertyBox;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private RoadTemplate m_kTemplate;

		private System.ComponentModel.Container components = null;

		public RoadTemplateEdit(RoadTemplate kTemplate)
		{
			InitializeComponent();

			m_kTemplate = kTemplate;
			PropertyBox.SelectedObject = kTemplate;
		}

		/// <summary>
		/// This is the object passed to the constructor, holding every edit made so far, whether or
		/// not the dialog was confirmed.
		/// </summary>
		public RoadTemplate Template
		{
			get { return m_kTemplate; }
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
			this.PropertyBox = new GartaRa.Common.Controls.PropertyEditor();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// PropertyBox
			// 
			this.PropertyBox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.PropertyBox.IsBindVectorControls = false;
			this.PropertyBox.Location = new System.Drawing.Point(8, 8);
			this.PropertyBox.Name = "PropertyBox";
			this.PropertyBox.SelectedObject = null;
			this.PropertyBox.Size = new System.Drawing.Size(360, 224);
			this.PropertyBox.TabIndex = 0;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(208, 240);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 1;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(293, 240);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 2;
			this.ButtonCancel.Text = "Cancel";
			// 
			// RoadTemplateEdit
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(376, 271);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.PropertyBox});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoadTemplateEdit";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Road Template";
			this.ResumeLayout(false);
		}
		#endregion

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// Letting go of the template commits a value still open in the property editor.
			PropertyBox.SelectedObject = null;

			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
