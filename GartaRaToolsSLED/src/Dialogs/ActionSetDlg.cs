using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the actions of an action set node. One instance is shared by all such nodes.
	/// </summary>
	public class ActionSetDlg : StatementSetDlgBase
	{
		// The schema is loaded before the main window builds this dialog.
		public ActionSetDlg() : base(App.GameSchema.Actions)
		{
			Name = "ActionSetDlg";
			Text = "Actions";
		}

		public ActionSetNode EditObject
		{
			set { StatementList = value.Actions; }
		}

		protected override void ButtonOk_Click(object sender, System.EventArgs e)
		{
			// Cutaway start and end actions decide the page's cutaway states, which are otherwise
			// recomputed only when lines change.
			MainForm.ActiveSLEDDoc.Logic.ActivePage.DetermineCutawayStates();
			base.ButtonOk_Click(sender, e);
		}
	}
}
