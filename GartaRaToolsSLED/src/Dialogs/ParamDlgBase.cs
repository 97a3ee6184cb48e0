using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Base of the parameter dialogs: the parameter's description at the top, the control that
	/// edits its value below, and OK and Cancel.
	/// </summary>
	public class ParamDlgBase : OkCancelDlgBase
	{
		private System.Windows.Forms.Label DescriptionLabel;

		public ParamDlgBase() : base(new System.Drawing.Size(296, 107))
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.Location = new System.Drawing.Point(8, 8);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(280, 32);
			this.DescriptionLabel.TabIndex = 0;
			// 
			// ParamDlgBase
			// 
			this.Controls.Add(this.DescriptionLabel);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Places the control that edits the value below the description, next in tab order.
		/// </summary>
		protected void AddValueControl(Control kControl)
		{
			kControl.Location = new System.Drawing.Point(8, 44);
			kControl.TabIndex = 1;
			this.Controls.Add(kControl);
		}

		/// <summary>
		/// Shows the parameter's name as the title and its description above the value.
		/// </summary>
		protected void ShowTemplate(ParameterTemplate kTemplate)
		{
			// The arguments of AI state machines have no template.
			if (kTemplate != null)
			{
				Text = kTemplate.Name;
				DescriptionLabel.Text = kTemplate.Description;
			}
		}
	}
}
