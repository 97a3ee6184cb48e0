using System;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Base of the parameter dialogs whose value is typed into a text box. Subclasses turn the
	/// parameter's value into the text and back.
	/// </summary>
	public class TextParamDlgBase : ParamDlgBase
	{
		private System.Windows.Forms.TextBox ValueTB;

		public TextParamDlgBase()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The text in the box.
		/// </summary>
		protected string ValueText
		{
			get { return ValueTB.Text; }
			set { ValueTB.Text = value; }
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.ValueTB = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// ValueTB
			// 
			this.ValueTB.Name = "ValueTB";
			this.ValueTB.Size = new System.Drawing.Size(280, 20);
			this.ValueTB.Text = "";
			AddValueControl(this.ValueTB);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
