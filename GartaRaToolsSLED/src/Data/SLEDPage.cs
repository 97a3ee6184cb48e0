using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Diagnostics;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// One page of mission logic: its nodes, one of which is the root, and where the view was
	/// scrolled to.
	/// </summary>
	public class SLEDPage : INameable
	{
		/// <summary>
		/// Depths are preset to this before a walk from the root; the walks only visit nodes below
		/// -1000.
		/// </summary>
		private const int UNVISITED_DEPTH = -1001;

		private string m_sName;
		private BasicNodeCollection m_kNodes = new BasicNodeCollection();
		private NodeErrorCollection m_kErrorList = new NodeErrorCollection();
		private int m_iScrollPositionX = 0;
		private int m_iScrollPositionY = 0;

		public event NameChangeEventHandler NameChanged;

		public SLEDPage(string name)
		{
			m_sName = name;
		}

		public string Name
		{
			get { return m_sName; }
			set
			{
				string old = m_sName;
				m_sName = value;

				if (NameChanged != null)
				{
					NameChanged(this, new NameChangeEventArgs(this, old));
				}
			}
		}

		public BasicNodeCollection Nodes
		{
			get { return m_kNodes; }
		}

		/// <summary>
		/// The first root node on the page, or null if there is none.
		/// </summary>
		public RootNode Root
		{
			get
			{
				foreach (BasicNode node in m_kNodes)
				{
					if (node is RootNode)
					{
						return (RootNode)node;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Errors found by the last Validate.
		/// </summary>
		public NodeErrorCollection ErrorList
		{
			get { return m_kErrorList; }
		}

		public int ScrollPositionX
		{
			get { return m_iScrollPositionX; }
			set { m_iScrollPositionX = value; }
		}

		public int ScrollPositionY
		{
			get { return m_iScrollPositionY; }
			set { m_iScrollPositionY = value; }
		}

		/// <summary>
		/// Shown in the page list.
		/// </summary>
		public override string ToString()
		{
			return m_sName;
		}

		/// <summary>
		/// Works out the sequence state of every node reachable from the root; nodes that cannot
		/// be reached are left NotInSequence.
		/// </summary>
		public void DetermineSequenceStates()
		{
			foreach (BasicNode node in m_kNodes)
			{
				node.SequenceDepth = UNVISITED_DEPTH;
				node.SequenceState = BasicNode.SequenceStates.NotInSequence;
				if (node is SequenceStartNode)
				{
					((SequenceStartNode)node).Closed = false;
				}
			}

			Root.DetermineSequenceDepthFromEnd(0, null);
			Root.DetermineSequenceState();
		}

		/// <summary>
		/// The same as DetermineSequenceStates, for cutaways.
		/// </summary>
		public void DetermineCutawayStates()
		{
			foreach (BasicNode node in m_kNodes)
			{
				node.CutawayDepth = UNVISITED_DEPTH;
				node.CutawayState = BasicNode.CutawayStates.NotInCutaway;
				if (node is ActionSetNode)
				{
					((ActionSetNode)node).CutawayClosed = false;
				}
			}

			Root.DetermineCutawayDepthFromEnd(0, null);
			Root.DetermineCutawayState();
		}

		/// <summary>
		/// Validates every node and gathers their errors into ErrorList. Returns false if any
		/// node is invalid.
		/// </summary>
		public bool Validate()
		{
			bool success = true;

			m_kErrorList.Clear();
			DetermineSequenceStates();
			DetermineCutawayStates();

			foreach (BasicNode node in m_kNodes)
			{
				if (!node.Validate())
				{
					success = false;
					node.Errors.CopyTo(m_kErrorList);
				}
			}

			return success;
		}

		public void RemoveReferencesTo(ITraitHolder th)
		{
			foreach (BasicNode node in m_kNodes)
			{
				node.RemoveReferencesTo(th);
			}
		}

		public void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
			foreach (BasicNode node in m_kNodes)
			{
				node.ReplaceReferencesTo(primary, newcomer);
			}
		}

		#region Serialization
		public void Serialize(XmlNode kParent)
		{
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Name, Name);
			m_kNodes.Serialize(XmlHelper.SafeCreateElement(kParent, DataLabel.DataNodes));
		}

		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			Name = XmlHelper.GetTextValue(kParent, DataLabel.Name);
			m_kNodes.Unserialize(XmlHelper.SafeSelectElement(kParent, DataLabel.DataNodes), depot);
		}

		/// <summary>
		/// Links between nodes are resolved on the active page, so this page must be active.
		/// </summary>
		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			m_kNodes.FixupRefs(doc, depot);
		}
		#endregion
	}
}
