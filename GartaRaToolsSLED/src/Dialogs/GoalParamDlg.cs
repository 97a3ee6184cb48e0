/*
 * A drop-down parameter editor that offers the goals of the active document. It fills in the hooks
 * of DropDownParamDlgBase. Unlike an index-based editor, it stores the chosen Goal object itself
 * in the GoalParameter, so the current value is read back from the parameter unchanged.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Dialogs
{
	public class GoalParamDlg : GartaRa.Tools.SLED.Dialogs.DropDownParamDlgBase
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		public GoalParamDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.ResumeLayout(false);
        }

        #endregion

		protected override object	GetDefaultValue()
		{
			return ((SLED.Data.GoalParameter)EditObject).Value;
		}

		/// <summary>
		/// The selected item is cast to Goal, which holds because GetDataValues supplies only the
		/// document's goal list.
		/// </summary>
		protected override void PersistDataValue(Object value)
		{
			((SLED.Data.GoalParameter)EditObject).Value = ((Goal)value);
		}

		protected override IEnumerable GetDataValues()
		{
			// The list is read from whichever document is active when this is called, so the
			// choices follow the current document.
			return MainForm.ActiveSLEDDoc.Goals;
		}
	}
}
