using System;
using System.Collections;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Base of the parameter dialogs that pick one value from a drop-down list. Subclasses say
	/// where the choices come from, which one is current and how the pick is stored.
	/// </summary>
	public class DropDownParamDlgBase : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.ComboBox ValueCombo;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.Button ButtonCancel;

		private object m_EditObject;

		private System.ComponentModel.Container components = null;

		public DropDownParamDlgBase()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The parameter being edited; subclasses cast it back to their own parameter type.
		/// </summary>
		public object EditObject
		{
			get { return m_EditObject; }
			set { m_EditObject = value; }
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
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.ValueCombo = new System.Windows.Forms.ComboBox();
			this.ButtonOk = new System.Windows.Forms.Button();
			this.ButtonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// DescriptionLabel
			// 
			this.DescriptionLabel.Location = new System.Drawing.Point(8, 8);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.Size = new System.Drawing.Size(280, 32);
			this.DescriptionLabel.TabIndex = 0;
			// 
			// ValueCombo
			// 
			this.ValueCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ValueCombo.Location = new System.Drawing.Point(8, 44);
			this.ValueCombo.MaxDropDownItems = 30;
			this.ValueCombo.Name = "ValueCombo";
			this.ValueCombo.Size = new System.Drawing.Size(280, 21);
			this.ValueCombo.TabIndex = 1;
			// 
			// ButtonOk
			// 
			this.ButtonOk.Location = new System.Drawing.Point(128, 76);
			this.ButtonOk.Name = "ButtonOk";
			this.ButtonOk.TabIndex = 2;
			this.ButtonOk.Text = "OK";
			this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
			// 
			// ButtonCancel
			// 
			this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.ButtonCancel.Location = new System.Drawing.Point(213, 76);
			this.ButtonCancel.Name = "ButtonCancel";
			this.ButtonCancel.TabIndex = 3;
			this.ButtonCancel.Text = "Cancel";
			// 
			// DropDownParamDlgBase
			// 
			this.AcceptButton = this.ButtonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.ButtonCancel;
			this.ClientSize = new System.Drawing.Size(296, 107);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.ButtonCancel,
																		  this.ButtonOk,
																		  this.ValueCombo,
																		  this.DescriptionLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DropDownParamDlgBase";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Load += new System.EventHandler(this.DropDownParamDlgBase_Load);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The value to select when the dialog opens; null selects nothing.
		/// </summary>
		protected virtual object GetDefaultValue()
		{
			return null;
		}

		/// <summary>
		/// Stores the picked item into EditObject. Called by OK only.
		/// </summary>
		protected virtual void PersistDataValue(object value)
		{
		}

		/// <summary>
		/// The choices, read each time the dialog is loaded.
		/// </summary>
		protected virtual IEnumerable GetDataValues()
		{
			return new object[0];
		}

		private void DropDownParamDlgBase_Load(object sender, System.EventArgs e)
		{
			// EditObject is set by the parameter's GetDialog before the dialog is shown.
			// The arguments of AI state machines have no template.
			ParameterTemplate kTemplate = ((Parameter)EditObject).Template;
			if( kTemplate != null )
			{
				Text = kTemplate.Name;
				DescriptionLabel.Text = kTemplate.Description;
			}

			foreach( object value in GetDataValues() )
			{
				ValueCombo.Items.Add( value );
			}
			// Items are found with Equals, which is by reference for goals and variables.
			ValueCombo.SelectedItem = GetDefaultValue();
		}

		private void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// With nothing picked the parameter is left as it was.
			if( ValueCombo.SelectedItem == null )
			{
				DialogResult = DialogResult.Cancel;
				return;
			}

			PersistDataValue( ValueCombo.SelectedItem );
			DialogResult = DialogResult.OK;
		}
	}
}
