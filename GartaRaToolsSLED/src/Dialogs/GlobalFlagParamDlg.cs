/*
 * A drop-down parameter editor whose choices are the application's global variables. It fills in
 * the hooks of DropDownParamDlgBase. The parameter keeps a list position, not the variable itself:
 * GetDefaultValue turns the stored position into a Variable, and PersistDataValue turns the chosen
 * Variable back into its position.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class GlobalFlagParamDlg : GartaRa.Tools.SLED.Dialogs.DropDownParamDlgBase
	{
		private System.ComponentModel.IContainer components = null;

		public GlobalFlagParamDlg()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// GlobalFlagParamDlg
			// 
			this.ResumeLayout(false);
		}
		#endregion

		protected override object GetDefaultValue()
		{
			// The stored value is used directly as an index, so it must fall inside
			// App.GlobalVariables; for example, Value 2 selects the third variable.
			int	nIndex = ((SLED.Data.GlobalFlagParameter)EditObject).Value;
			return App.GlobalVariables[nIndex];
		}

		/// <summary>
		/// Only the position is saved, so reordering or removing global variables changes which
		/// variable an existing parameter refers to.
		/// </summary>
		protected override void PersistDataValue(object value)
		{
			((SLED.Data.GlobalFlagParameter)EditObject).Value = App.GlobalVariables.IndexOf(((SLED.Data.Variable)(value)));
			
		}

		protected override IEnumerable GetDataValues()
		{
			return App.GlobalVariables;
		}

	}
}
