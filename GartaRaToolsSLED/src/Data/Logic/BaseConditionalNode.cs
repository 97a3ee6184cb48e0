/*
 * Base for logic nodes that hold a list of conditions. It draws each condition's text and sizes
 * the node to the number of conditions. It forwards reference removal, replacement, saving,
 * loading and fixup to the condition collection, after the base node where the base is called.
 * DrawText records the font height that PostDialogProcessing relies on, which starts at 10 until a
 * first draw.
 */
using System.Drawing;
using System.Xml;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// This is the base class for all nodes that contain Conditions.
	/// </summary>
	public abstract class BaseConditionalNode : BasicNode
	{
		public ConditionCollection Conditions = new ConditionCollection();

		private int m_iFontSize = 9;
		private int m_iMeasuredFontHeight = 10;

		public BaseConditionalNode() : base()
		{
		}

		#region Drawing Methods
		protected void DrawText(Graphics g, Rectangle rect)
		{
			NodeTextHelper textHelper = new NodeTextHelper(rect.Location, rect.Size);

			// Nodes in error draw their text in the system highlight text colour.
			if (m_bError == true)
			{
				textHelper.DrawColor = System.Drawing.SystemColors.HighlightText;
			}

			// Turn off word wrap
			if (Conditions.Count > 1)
			{
				textHelper.WordWrap = false;
			}
			else
			{
				textHelper.WordWrap = true;
			}
			// The size must be set before FontHeight is read; the measured height is kept for
			// PostDialogProcessing.
			textHelper.FontSize		= m_iFontSize;
			m_iMeasuredFontHeight	= textHelper.FontHeight;
			textHelper.Reset();

			foreach (Condition condition in Conditions)
			{
				textHelper.DrawText(g, condition.ToString());
			}
		}
		#endregion

		#region Member Functions
		
		public override void PostDialogProcessing()
		{
			// One line more than there are conditions, with never fewer than two lines.
			int count = Conditions.Count + 1;
			if (count < 2)
			{
				count = 2;
			}
			int nPreferredHeight = count * this.m_iMeasuredFontHeight;
			// Rounds up to a multiple of twice the grid size and always adds a step. With 3
			// conditions at height 10 the value is 40, and with grid size 8 it becomes (40/16 + 1)
			// * 16 = 48; 32 would also give 48.
			nPreferredHeight = ((nPreferredHeight / (Settings.GridSize * 2) + 1) * Settings.GridSize * 2);

			int oldHeight = Height;
			Height = nPreferredHeight;
			if (oldHeight != nPreferredHeight)
			{
				int change = nPreferredHeight - oldHeight;
				// Shifts the top by half the change, so the node grows or shrinks about its
				// vertical centre.
				Y -= (change / 2);
			}
		}

		/// <summary>
		/// Only the conditions are searched; the base node's version is not called.
		/// </summary>
		public override void RemoveReferencesTo(ITraitHolder th)
		{
			foreach (Condition condition in this.Conditions)
			{
				condition.RemoveReferencesTo(th);
			}
		}

		public override void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
			foreach (Condition condition in this.Conditions)
			{
				condition.ReplaceReferencesTo(primary, newcomer);
			}
		}
		#endregion

		#region ISLEDSerializable Members

		public override void Serialize(XmlNode kParent)
		{
			base.Serialize(kParent);

			XmlNode conditionsNode = XmlHelper.SafeCreateElement(kParent, DataLabel.Conditions);
			this.Conditions.Serialize(conditionsNode);
		}

		public override void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			base.Unserialize(kParent, depot);

			XmlNode conditionsNode = XmlHelper.SafeSelectElement(kParent, DataLabel.Conditions);
			this.Conditions.Unserialize(conditionsNode, depot);
		}

		public override void FixupRefs(SLEDDoc page, ObjectDepot depot)
		{
			base.FixupRefs (page, depot);

			this.Conditions.FixupRefs(page, depot);
		}

		#endregion
	}
}
