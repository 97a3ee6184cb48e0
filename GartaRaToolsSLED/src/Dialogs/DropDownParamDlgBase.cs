using System;
using System.Collections;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Base of the parameter dialogs that pick one value from a drop-down list. Subclasses say
	/// where the choices come from, which one is current and how the pick is stored.
	/// </summary>
	public class DropDownParamDlgBase : ParamDlgBase
	{
		private System.Windows.Forms.ComboBox ValueCombo;

		private object m_EditObject;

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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.ValueCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// ValueCombo
			// 
			this.ValueCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ValueCombo.MaxDropDownItems = 30;
			this.ValueCombo.Name = "ValueCombo";
			this.ValueCombo.Size = new System.Drawing.Size(280, 21);
			AddValueControl(this.ValueCombo);
			// 
			// DropDownParamDlgBase
			// 
			this.Name = "DropDownParamDlgBase";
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
			ShowTemplate( ((Parameter)EditObject).Template );

			foreach( object value in GetDataValues() )
			{
				ValueCombo.Items.Add( value );
			}
			// Items are found with Equals, which is by reference for goals and variables.
			ValueCombo.SelectedItem = GetDefaultValue();
		}

		protected override DialogResult StoreValue()
		{
			// With nothing picked the parameter is left as it was.
			if( ValueCombo.SelectedItem == null )
			{
				return DialogResult.Cancel;
			}

			PersistDataValue( ValueCombo.SelectedItem );
			return DialogResult.OK;
		}
	}
}
