using System;
using System.Reflection;
using System.Windows.Forms;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Base of the small fixed dialogs that edit one value and close with OK or Cancel. The two
	/// buttons sit at the bottom right of the client area; subclasses add the controls above them
	/// and store the value when OK is pressed.
	/// </summary>
	public class OkCancelDlgBase : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private System.ComponentModel.Container components = null;

		protected OkCancelDlgBase(System.Drawing.Size kClientSize)
		{
			InitializeComponent(kClientSize);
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
		private void InitializeComponent(System.Drawing.Size kClientSize)
		{
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(kClientSize.Width - 168, kClientSize.Height - 31);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(kClientSize.Width - 83, kClientSize.Height - 31);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// OkCancelDlgBase
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = kClientSize;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Stores the edited value when OK is pressed, and returns the result the dialog closes
		/// with; None keeps it open.
		/// </summary>
		protected virtual DialogResult StoreValue()
		{
			return DialogResult.OK;
		}

		/// <summary>
		/// The value of an up-down with the text typed into it: Mono's NumericUpDown may not yet
		/// have taken that text in, so it is committed first.
		/// </summary>
		internal static decimal TypedValue(NumericUpDown kUpDown)
		{
			typeof(UpDownBase).GetMethod("ValidateEditText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(kUpDown, null);
			return kUpDown.Value;
		}

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			DialogResult kResult = StoreValue();
			if (kResult != DialogResult.None)
			{
				DialogResult = kResult;
			}
		}
	}
}
