using System;
using System.Xml;
using System.Collections;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class StatementListBase : CollectionBase
	{
		public event EventHandler ItemAdded;
		public event EventHandler ItemRemoved;

		/// <summary>
		/// Move an action up
		/// </summary>
		public void MoveUp(int index)
		{
			// make sure we can actually do this
			if (index < Count && index >= 0 && index != 0)
			{
				SwapPositions(index, index - 1);
			}
		}

		/// <summary>
		/// Move an action down
		/// </summary>
		public void MoveDown(int index)
		{
			// make sure we can actually do this
			if (index < Count && index >= 0 && index != Count - 1)
			{
				SwapPositions(index, index + 1);
			}
		}

		/// <summary>
		/// Swap the two statements in the internal list
		/// </summary>
		private void SwapPositions(int Index1, int Index2)
		{
			// create a ref to the first one
			IStatement theStatement = (IStatement)List[Index1];

			// move the first one down
			List[Index1] = List[Index2];

			// and the second goes up
			List[Index2] = theStatement;
		}

		/// <summary>
		/// The event carries no index or item; handlers only learn that the list changed.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (ItemAdded != null)
			{
				ItemAdded(this, EventArgs.Empty);
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (ItemRemoved != null)
			{
				ItemRemoved(this, EventArgs.Empty);
			}
		}
	}

	public class ConditionCollection : StatementListBase
	{
		/// <summary>
		/// Indexer
		/// </summary>
		public Condition this[int index]
		{
			get { return (Condition)List[index]; }
			set { List[index] = value; }
		}

		public void Add(Condition item)
		{
			List.Add(item);
		}

		public void Remove(Condition item)
		{
			List.Remove(item);
		}

		/// <summary>
		/// Old Condition children are removed first, so saving again does not duplicate them. Each
		/// condition is stored with its template name, which is used to rebuild it on load.
		/// </summary>
		public void Serialize(XmlNode kParent)
		{
			// first remove all old conditions
			XmlHelper.SafeRemoveChildren(kParent, DataLabel.Condition);

			foreach(Condition theCondition in this)
			{
				XmlNode kConditionNode = XmlHelper.AppendElement(kParent, DataLabel.Condition);

				XmlHelper.SafeReplaceValue(kConditionNode, DataLabel.Template, theCondition.Template.Name);
				theCondition.Serialize(kConditionNode);
			}
		}

		/// <summary>
		/// Adds to the current contents without clearing them first. Conditions whose template name
		/// is missing from the game schema are dropped without any error.
		/// </summary>
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			XmlNodeList kConditionNodes = kParent.SelectNodes(DataLabel.Condition);
			foreach (XmlNode child in kConditionNodes)
			{
				string sTemplateName = XmlHelper.GetTextValue(child, DataLabel.Template);
				Schema.ConditionTemplate theTemplate = App.GameSchema.Conditions[sTemplateName];
				if (theTemplate != null)
				{
					// The new instance comes from the template and so already holds its parameter
					// entries, which Unserialize then fills.
					Condition theCondition = (Condition)(theTemplate.CreateInstance());
					theCondition.Unserialize(child, depot);
					Add(theCondition);
				}
			}
		}

		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			foreach (Condition theConditional in this)
			{
				theConditional.FixupRefs(doc, depot);
			}
		}
	}
}
