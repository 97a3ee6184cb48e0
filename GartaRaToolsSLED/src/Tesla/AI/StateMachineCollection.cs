/*
 * Holds the state machines chosen for a game-specific parameter and saves, loads and relinks them
 * as a group. Serialize rewrites a single StateMachines element under the parent, and Unserialize
 * reads its StateMachine children back through each StateMachine. FixupRefs must run after
 * Unserialize so each machine can resolve the argument references it loaded from the depot.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Summary description for StateMachineCollections.
	/// </summary>
	public class StateMachineCollection : System.Collections.CollectionBase, IGameSpecificParamData, ISLEDSerializable, ICloneable
	{
		#region ICloneable implementation
		public object Clone() 
		{
			StateMachineCollection kCopy = new StateMachineCollection();
			foreach (StateMachine kStateMachine in List)
			{
				// The copy shares the same StateMachine objects, so editing a machine through the
				// clone also changes the original.
				kCopy.Add( kStateMachine ); //Shallow copy!!!
			}
			return kCopy;
		}

		#endregion

		#region Collection-specific functions


		public StateMachine this[int index]
		{
			get { return (StateMachine)List[index]; }
			set { List[index] = value; }
		}

		//Indexer that searches by name
		public StateMachine this[string name]
		{
			get 
			{
				foreach (StateMachine item in List)
				{
					// Returns the first machine whose name matches exactly, or null.
					if (item.Name.Equals(name))
						return item;
				}

				return null;
			}
		}

		public int Add(StateMachine val)
		{
			return List.Add(val);
		}

		public bool Contains(StateMachine item)
		{
			return this.List.Contains(item);
		}

		#endregion


		public override string ToString()
		{
			if (InnerList.Count < 1)
				return "(none)";
			
			string text = this[0].Name;
			// With three machines named A, B and C, this yields "A(+2)".
			if (InnerList.Count > 1)
				text = text + "(+" + (InnerList.Count-1) + ")";

			return text;
		}


		#region IGameSpecificParamData Members

		public string SuggestedName
		{
			get { return "AI"; }
		}

		public virtual void Serialize(XmlNode kParent)
		{
			// Passes a null IDTable through to each machine and its argument list.
			Serialize(kParent, null);
		}

		public virtual void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			XmlNodeList nodes = kParent.SelectNodes(TeslaAILabel.StateMachines + "/" + TeslaAILabel.StateMachine);
			foreach (XmlNode node in nodes)
			{
				StateMachine instance = StateMachine.CreateInstance();
				instance.Unserialize(node, depot);
				this.Add(instance);
			}
		}
		#endregion

		#region ISLEDSerializable Members


		public virtual void Serialize(XmlNode kParent, IDTable idTable)
		{
            XmlNode XMLStateMachines = XmlHelper.SafeCreateElement(kParent, TeslaAILabel.StateMachines);
			// Clearing the existing element stops repeated saves from piling up duplicate entries.
			XMLStateMachines.RemoveAll();

			foreach (StateMachine item in List)
			{
				XmlNode XMLStateMachine = XmlHelper.AppendElement(XMLStateMachines, TeslaAILabel.StateMachine);
				item.Serialize(XMLStateMachine, idTable);
			}

		}
		
		public virtual void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			foreach (StateMachine item in this)
			{
				item.FixupRefs(doc, depot);
			}
		}
		#endregion
	}
}
