using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Diagnostics;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Common.Collections;


namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Conditional node that flows right when its conditions are true and down otherwise.
	/// </summary>
	public class BranchingConditionalNode : BaseConditionalNode
	{
		public SequenceStartNode SequenceStartClone = null;
		public ActionSetNode CutawayStartClone = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public BranchingConditionalNode()
		{
			// add the required outputs
			OutputJoint right = AddNewOutputJoint();
			// Output order matters. The first joint docks right and is the path taken when the
			// conditions are true; the second docks bottom and is the path taken when they are
			// false.
			OutputJoint bottom = AddNewOutputJoint();
			right.DockState = Joint.Dock.Right;
			bottom.DockState = Joint.Dock.Bottom;

			// set the default size
			SetDefaultSize();

			// set the node color
			PrimaryColor = Color.FromArgb(0, 255, 64);
		}


		/// <summary>
		/// Stores a clone, so later edits to kNode do not reach the copy held here.
		/// </summary>
		public void CloneStartSequenceNode(SequenceStartNode kNode)
		{
			SequenceStartClone = kNode.Clone();
		}

		public void CloneStartCutawayNode(ActionSetNode kNode)
		{
			CutawayStartClone = kNode.Clone();
		}


		/// <summary>
		/// This check is the same as the one in the blocking node. It flags unset parameters whose
		/// template does not allow a blank value.
		/// </summary>
		public override bool Validate()
		{
			base.Validate();
			foreach (Condition theCondition in Conditions)
			{
				foreach (DictionaryEntry ThisParam in theCondition.Parameters)
				{
					string paramName = ThisParam.Key.ToString();
					string paramValue = ThisParam.Value.ToString();

					// Only these three exact, case-sensitive strings are treated as unset.
					if (paramValue.Equals("undefined") || paramValue.Equals("(none)") || paramValue.Equals("(undefined)"))
					{
						ParameterTemplate paramType = ((Parameter)(ThisParam.Value)).Template;
						if (!paramType.CanBeBlank)
						{
							m_bError = true;
							NodeError error = new NodeError();
							error.Severity = Diagnostics.Error.SeverityType.B_Critical;
							error.Node = this;
							error.Message = paramValue + " variable set for parameter '" + paramName + "' in condition " + theCondition.ToString();
							m_kErrors.Add(error);

							ErrorMsg += error.Message + "\n";
						}
					}
				}
			}

			return !m_bError;
		}

		/// <summary>
		/// Return the dialog to create this node
		/// </summary>
		public override Form GetDialog()
		{
			// create the dialog
			ConditionSetDlg dlg = MainForm.theForm.BranchingConditionalDlg;
			// Shared dialog instance; assigning the edit object moves it onto this node.
			dlg.EditObject = this;
			return dlg;
		}

		/// <summary>
		/// Set the default size
		/// </summary>
		protected void SetDefaultSize()
		{
			Width = 200;
			Height = 120;
		}

		/// <summary>
		/// Paint custom stuff
		/// </summary>
		public override void OnPaint(PaintEventArgs e, bool bSelected, bool bHovering)
		{
			// update colors
			DeterminePaintColors(bSelected, bHovering);

			// init values
			Graphics g = e.Graphics;
			Rectangle theRectangle = new Rectangle(Position.X, Position.Y, Size.Width, Size.Height);

			// draw stuff
			g.FillRectangle(m_FillBrush, theRectangle);
			g.DrawRectangle(m_OutlinePen, theRectangle);

			// draw the output circles
			foreach (OutputJoint joint in Outputs)
			{
				// A 4x4 circle is drawn around each output joint, starting 2 pixels left of and 1
				// pixel above the joint point.
				g.DrawEllipse(m_OutlinePen, joint.X - 2, joint.Y - 1, 4, 4);
				g.DrawEllipse(m_OutlinePen, joint.X - 2, joint.Y - 1, 4, 4);
			}

			DrawText(g, theRectangle);
		}

		public override string GetToolTip()
		{
			return "BranchConditionalNode: Will flow to the right when all the \n conditions are true, to the bottom otherwise.";
		}
	}
}
