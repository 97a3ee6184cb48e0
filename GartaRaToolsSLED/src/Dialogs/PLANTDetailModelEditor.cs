/*
 * Shows a detail model in a property editor that fills the whole form; the editor writes into the
 * model directly, so the form keeps no copy and has no OK or Cancel step.
 */
using System.ComponentModel;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits a detail model's name and model file in place; each setter sends the change to the
	/// renderer, so there is nothing to commit on close.
	/// </summary>
	public class PLANTDetailModelEditor : System.Windows.Forms.Form
	{
		private GartaRa.Common.Controls.PropertyEditor PropertyBox;

		private System.ComponentModel.Container components = null;

		public PLANTDetailModelEditor(PLANTDetailModel kModel)
		{
			InitializeComponent();
			// The model is bound only here; the form keeps no other reference to it.
			PropertyBox.SelectedObject = kModel;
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
			this.PropertyBox = new GartaRa.Common.Controls.PropertyEditor();
			this.SuspendLayout();
			// 
			// PropertyBox
			// 
			this.PropertyBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PropertyBox.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.PropertyBox.Name = "PropertyBox";
			this.PropertyBox.SelectedObject = null;
			this.PropertyBox.Size = new System.Drawing.Size(360, 97);
			this.PropertyBox.TabIndex = 0;
			// 
			// PLANTDetailModelEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(360, 97);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.PropertyBox});
			this.Name = "PLANTDetailModelEditor";
			this.Text = "Detail Model Editor";
			this.ResumeLayout(false);

		}
	}
}
