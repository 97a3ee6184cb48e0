using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using System.Xml;


using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Diagnostics;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Conditional node that lets logic flow through once all its conditions are true.
	/// </summary>
	public class BlockingConditionalNode : BaseConditionalNode
	{
		/// <summary>
		/// re-enable after the Output logic is done
		/// </summary>
		private bool m_bAutoReenable;

		/// <summary>
		/// Constructor
		/// </summary>
		public BlockingConditionalNode()
		{
			// add the required output
			AddNewOutputJoint();

			// set the default size
			SetDefaultSize();

			// set the node color
			PrimaryColor = Color.FromArgb(255, 0, 0);
		}

		/// <summary>
		/// Flags every condition parameter whose value reads "undefined", "(none)" or "(undefined)"
		/// when its template does not allow a blank value. It returns false if this node or the
		/// base check found an error.
		/// </summary>
		public override bool Validate()
		{
			// The base check runs first, so its errors and m_bError are already set when this loop
			// adds its own.
			base.Validate();
			foreach (Condition theCondition in Conditions)
			{
				foreach (DictionaryEntry ThisParam in theCondition.Parameters)
				{
					string paramName = ThisParam.Key.ToString();
					string paramValue = ThisParam.Value.ToString();

					// Only these three exact strings count as unset, and the comparison is
					// case-sensitive. Each matching parameter adds one critical error, so two
					// blank parameters give two entries.
					if (paramValue.Equals("undefined") || paramValue.Equals("(none)") || paramValue.Equals("(undefined)"))
					{
						// The cast assumes every value in Parameters is a Parameter. Any other
						// entry would throw here.
						ParameterTemplate paramType = ((Parameter)(ThisParam.Value)).Template;
						if (!paramType.CanBeBlank)
						{
							m_bError = true;
							NodeError error = new NodeError();
							error.Severity = Diagnostics.Error.SeverityType.B_Critical;
							error.Node = this;
							error.Message = paramValue + " variable set for parameter '" + paramName + "' in condition " + theCondition.ToString();
							m_kErrors.Add(error);

							// ErrorMsg builds up one line per error, each ending in a newline.
							ErrorMsg += error.Message + "\n";
						}
					}
				}
			}

			return !m_bError;
		}

		/// <summary>
		/// re-enable after the Output logic is done
		/// </summary>
		public bool AutoReenable
		{
			get { return m_bAutoReenable; }
			set { m_bAutoReenable = value; }
		}

		/// <summary>
		/// Are we a top-level conditional node?
		/// </summary>
		public bool TopLevel
		{
			get
			{
				// The node counts as top-level if any joint feeding it is owned by a RootNode. A
				// node with no inputs is never top-level.
				foreach (OutputJoint joint in Input)
				{
					if (joint.Owner is RootNode)
					{
						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Return the dialog to create this node
		/// </summary>
		public override Form GetDialog()
		{
			// create the dialog
			ConditionSetDlg dlg = MainForm.theForm.BlockingConditionalDlg;
			// The dialog is a single shared instance, so pointing it at this node moves it away
			// from whatever node it was editing before.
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

			// shift the rectangle
			theRectangle.X += 10;
			// Moving X by 10 and cutting Width by 10 leaves the right edge where it was. A
			// 200-wide node gives a 190-wide text area that starts 10 pixels in.
			theRectangle.Width -= 10;

			// draw a vertical line
			g.DrawLine(m_OutlinePen, theRectangle.Left, theRectangle.Top, theRectangle.Left, theRectangle.Bottom);

			// drawing the AutoReenable line
			int LineHeight = 17;
			if (AutoReenable)
			{
				// Takes a 17-pixel strip off the bottom for the label. For the default height of
				// 120, the text area becomes 103 tall and the label starts 2 pixels below it.
				theRectangle.Height -= LineHeight;

				NodeTextHelper textAutoReenable = new NodeTextHelper(new Point(theRectangle.Left, theRectangle.Bottom + 2), new Size(theRectangle.Width, LineHeight));
				// Integer division gives a font size of 8.
				textAutoReenable.FontSize = LineHeight / 2;
				textAutoReenable.CenterHorizontal = true;
				textAutoReenable.DrawText(g, "Auto Re-enable");
			}

			DrawText(g, theRectangle);
		}

		public override void Serialize(XmlNode kParent)
		{
			base.Serialize(kParent);

			// This writes after the base data, so the AutoReenable value lands on the same parent
			// element as the base node's fields.
			XmlHelper.SafeReplaceValue(kParent, DataLabel.AutoReenable, AutoReenable);
		}

		public override void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			base.Unserialize(kParent, depot);

			// This reads back the same label that Serialize writes.
			AutoReenable = XmlHelper.GetBoolValue(kParent, DataLabel.AutoReenable);

		}
	
		public override string GetToolTip()
		{
			return "BlockingConditionalNode: Logic will only flow through this node \n when all of the conditions in it are true. The subsequent logic \n will then execute only once.";
		}
	
	}
}
