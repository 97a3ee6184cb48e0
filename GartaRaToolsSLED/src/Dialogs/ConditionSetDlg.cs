using System;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Dialogs
{
	/// <summary>
	/// Edits the conditions of a conditional node. The blocking and branching nodes each share
	/// an instance of a subclass.
	/// </summary>
	public class ConditionSetDlg : StatementSetDlgBase
	{
		private BaseConditionalNode m_Node;

		// The schema is loaded before the main window builds this dialog.
		public ConditionSetDlg() : base(App.GameSchema.Conditions)
		{
			Name = "ConditionSetDlg";
			Text = "Conditions";
		}

		public virtual BaseConditionalNode EditObject
		{
			get { return m_Node; }
			set
			{
				m_Node = value;
				StatementList = m_Node.Conditions;
			}
		}
	}
}
