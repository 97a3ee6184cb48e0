/*
 * Holds the nodes of a logic graph and stores each one as a DataNode element, keyed by name and
 * tagged with its class name. Saving reuses existing elements, then deletes those whose name no
 * longer matches a node. Loading rebuilds each node from its tag through a fixed list of known
 * classes and skips unknown tags. FixupRefs then lets every node resolve its references.
 */
using System;
using System.Collections;
using System.Xml;
using System.Reflection;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for BasicNodeCollection.
	/// </summary>
	public class BasicNodeCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Only these classes can be rebuilt on load, and each needs a public parameterless
		/// constructor. A node class missing from this list has its saved nodes skipped.
		/// </summary>
		static Type[] knownNodeTypes = { typeof(ActionSetNode),
										typeof(BlockingConditionalNode),
										typeof(BranchingConditionalNode),
										typeof(GateNode),
										typeof(RootNode),
										typeof(SequenceEndNode),
										typeof(SequenceStartNode),
										typeof(TimeDelayNode) };

		public BasicNodeCollection()
		{
		}
	
		public BasicNode this[int index] 
		{
			get { return (BasicNode) List[index]; }
			set { List[index] = value; }
		}

		public void Add(BasicNode item)
		{	
			List.Add(item);
		}

		/// <summary>
		/// Returns the position of the first node with the given name, or -1 if none matches.
		/// </summary>
		public int IndexOfByName(string name)
		{	
			int index = -1;
			int i = 0;
			foreach (BasicNode node in List)
			{
				if (node.Name == name)
				{
					index = i;
					break;
				}
				++i;
			}
			return index;
		}

		public void Remove(int index)
		{	
			// An out-of-range index is ignored instead of raising an error.
			if (index >= 0 && index < Count)
				List.RemoveAt(index);
		}

		public void Remove(BasicNode item)
		{	
			List.Remove(item);
		}

		#region ISLEDSerializable Methods
		public void Serialize(XmlNode kParent)
		{
			foreach (BasicNode aNode in List)
			{				
				// The element is found by name, so saving again updates the same element; the
				// class name is written for CreateNodeFromTypeName.
				XmlNode nodeParent = XmlHelper.SafeCreateElement(kParent, DataLabel.DataNode + "[" + DataLabel.Name + "='" + aNode.Name + "']");
				XmlHelper.SafeReplaceValue(nodeParent, DataLabel.Type,  aNode.GetType().Name);
				aNode.Serialize(nodeParent);
			}
			
			// Remove any nodes that aren't needed anymore
			TrimExtraneousNodes(kParent);
		}

		/// <summary>
		/// Removes nodes that are no longer in use in the dictionary.
		/// </summary>
		private void TrimExtraneousNodes(XmlNode kParent)
		{
			XmlNodeList nodesList = kParent.SelectNodes(DataLabel.DataNode);
			foreach (XmlNode dataNode in nodesList)
			{
				string sName = XmlHelper.GetTextValue(dataNode, DataLabel.Name);
				// Elements whose name matches no node in the collection are removed.
				if (IndexOfByName(sName) == -1)
				{
					kParent.RemoveChild(dataNode);	
				}
			}
		}
		
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			XmlNodeList nodesList = kParent.SelectNodes(DataLabel.DataNode);
			foreach (XmlNode dataNode in nodesList)
			{
				string value = XmlHelper.GetTextValue(dataNode, DataLabel.Type);
				// Matches on the simple class name only.
				BasicNode newNode = CreateNodeFromTypeName(value);
				// An unknown type name yields null and its element is skipped.
				if (newNode != null)
				{
					newNode.Unserialize(dataNode, depot);
					this.Add( newNode );
				}
			}
		}

		private BasicNode CreateNodeFromTypeName(string typename)
		{
			foreach (Type type in knownNodeTypes)
			{
				if (typename == type.Name)
				{
					return (BasicNode)type.GetConstructor(Type.EmptyTypes).Invoke(null);
				}
			}
			return null;
		}

		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			foreach (BasicNode node in List)
			{
				node.FixupRefs(doc, depot);
			}
		}		
		#endregion
	}
}
