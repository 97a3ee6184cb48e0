/*
 * Typed list of Statement objects. Each one is written as a Statement element tagged with its
 * template name, and on load it is rebuilt from the game schema's actions.
 */
using System.Xml;
using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data {
	public class StatementList : StatementListBase {
		public Statement this[ int index ] {
			get {
				return( Statement )List[ index ];
			}
		}

		public void Add( Statement newAction ) {
			List.Add( newAction );
		}

		public void Remove( Statement item ) {
			List.Remove( item );
		}

		#region Serialization Methods
		public virtual void Serialize(XmlNode kParent)
		{
			// Old Statement children are cleared first, so saving again into the same node does
			// not duplicate entries.
			XmlHelper.SafeRemoveChildren(kParent, DataLabel.Statement);

			foreach (Statement stmt in List)
			{
				XmlNode actionNode = XmlHelper.AppendElement(kParent, DataLabel.Statement);
				XmlHelper.SafeReplaceValue(actionNode, DataLabel.Template, stmt.Template.Name);
				stmt.Serialize(actionNode);
			}
		}

		public virtual void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			XmlNodeList actionNodeList = kParent.SelectNodes(DataLabel.Statement);
			foreach (XmlNode actionNode in actionNodeList)
			{
				string sActionName = XmlHelper.GetTextValue(actionNode, DataLabel.Template);
				StatementTemplate actionType = App.GameSchema.Actions[sActionName];
				// Statements whose template name is not found in App.GameSchema.Actions are
				// skipped without error. Loaded statements are appended to any already in the
				// list.
				if (actionType != null)
				{
					Statement action = actionType.CreateInstance();
					action.Unserialize(actionNode, depot);
					Add(action);
				}
			}
		}

		public virtual void FixupRefs( SLEDDoc doc, ObjectDepot depot ) {
			foreach (Statement action in List) {
				action.FixupRefs(doc, depot);
			}
		}
		#endregion

	}
}
