using System;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// The condition dialog of branching conditional nodes, whose logic flows right when all the
	/// conditions are true and down otherwise.
	/// </summary>
	public class BranchingConditionalDlg : ConditionSetDlg
	{
		public BranchingConditionalDlg()
		{
			Text = "Branching Conditional";
		}
	}
}
