using System;
using System.Xml;

using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Diagnostics;
using GartaRa.Tools.SLED.Schema;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data.Logic
{
	public class PageEventArgs : EventArgs
	{
		public GartaRa.Tools.SLED.Data.SLEDPage page;
		public PageEventArgs()
		{
		}
	}

	/// <summary>
	/// Description of GameLogic.
	/// </summary>
	public class GameLogic : ISLEDSerializable
	{
		private SLEDPageCollection m_PageList = new SLEDPageCollection();
		private int m_iActivePage = 0;

		public NodeErrorCollection ErrorList = new NodeErrorCollection();

		public GameLogic()
		{
			// add one page
			AddNewPage();
		}

		/// <summary>
		/// Strips any trailing iteration and then tries basename, then basename-1, basename-2, and
		/// so on, until the name is used neither on any page nor in additionalNames. If "Gate" and
		/// "Gate-1" are taken, the result is "Gate-2".
		/// </summary>
		public string MakeUniqueNodeName(string basename, GartaRa.Common.Collections.StringCollection additionalNames)
		{
			int iter = 1;

			// strip off the iteration in case we're dealing with a partially-complete name
			basename = StringUtil.ExtractBaseName(basename);

			string result = basename;

			while (GetBasicNodeByName(result) != null || additionalNames.Contains(result))
			{
				result = basename + "-" + iter;
				iter++;
			}

			return result;
		}

		public string MakeUniqueNodeName(string basename)
		{
			return MakeUniqueNodeName(basename, GartaRa.Common.Collections.StringCollection.Empty);
		}

		private BasicNode GetBasicNodeByName(string name)
		{
			foreach (SLEDPage page in Pages)
			{
				int index = page.Nodes.IndexOfByName(name);
				if (index != -1)
				{
					return page.Nodes[index];
				}
			}
			return null;
		}

		public BasicNode CreateBasicNode(Type nodeType, string basename)
		{
			if (nodeType == null)
			{
				throw new ArgumentNullException("nodeType");
			}

			if (!typeof(BasicNode).IsAssignableFrom(nodeType))
			{
				throw new ArgumentException(nodeType.FullName + " does not derive in some way from " + typeof(BasicNode).FullName, "nodeType");
			}

			if (basename == null)
			{
				return CreateBasicNode(nodeType);
			}

			// Needs a public parameterless constructor; without one, GetConstructor returns null
			// and Invoke throws.
			BasicNode node = (BasicNode)nodeType.GetConstructor(Type.EmptyTypes).Invoke(null);
			node.Name = MakeUniqueNodeName(basename);
			return node;
		}

		public BasicNode CreateBasicNode(Type nodeType)
		{
			string basename = "LogicNode";
			// Types not listed here fall back to "LogicNode".
			if (nodeType == typeof(RootNode)) basename = "Root";
			else if (nodeType == typeof(BlockingConditionalNode)) basename = "BlockingConditional";
			else if (nodeType == typeof(BranchingConditionalNode)) basename = "Branch";
			else if (nodeType == typeof(ActionSetNode)) basename = "ActionSet";
			else if (nodeType == typeof(TimeDelayNode)) basename = "TimeDelay";
			else if (nodeType == typeof(GateNode)) basename = "Gate";
			else if (nodeType == typeof(SequenceStartNode)) basename = "SequenceStart";
			else if (nodeType == typeof(SequenceEndNode)) basename = "SequenceEnd";

			return CreateBasicNode(nodeType, basename);
		}

		/// <summary>
		/// Automatically add a new page
		/// </summary>
		public SLEDPage AddNewPage()
		{
			// The default name uses the count plus one, so after deleting a page this can repeat a
			// name that already exists.
			return AddNewPage("Page" + (m_PageList.Count + 1));
		}

		/// <summary>
		/// Add a new page with the given name
		/// </summary>
		public SLEDPage AddNewPage(string PageName)
		{
			// use default page layout
			SLEDPage newPage = new SLEDPage(PageName);
			// Every new page starts with exactly one root node at (0, 200).
			BasicNode kRootNode = CreateBasicNode(typeof(RootNode));
			kRootNode.X = 0;
			kRootNode.Y = 200;
			newPage.Nodes.Add(kRootNode);
			
			// add it to our list of pages
			m_PageList.Add(newPage);
			
			// send out our current event
			if(PageAdded != null)
			{
				PageEventArgs e = new PageEventArgs();
				e.page = newPage;
				PageAdded(this, e);
			}
			
			// The new page becomes active after PageAdded fires, so handlers see the earlier
			// active index.
			ActiveIndex = m_PageList.Count - 1;
			return newPage;
		}
	
		/// <summary>
		/// Returns false when the page is the only one or is not found. In both cases nothing
		/// changes.
		/// </summary>
		public bool DeletePage(SLEDPage page)
		{
			// dont let the user delete the last page
			if(m_PageList.Count == 1)
			{
				return false;
			}
			
			int index = m_PageList.IndexOf(page);
			if (index > -1)
			{
				// check if we are the currently active page
				if (index == ActiveIndex && ActiveIndex == m_PageList.Count - 1)
				{
					ActiveIndex = m_PageList.Count - 2;
				}

				// remove us
				m_PageList.Remove(index);
				
				// send out our delete event
				if(PageDeleted != null)
				{
					PageEventArgs e = new PageEventArgs();
					e.page = page;
					PageDeleted(this, e);
				}
				return true;
			}
			
			return false;
		}
		
		public event PageEventHandler PageAdded;
		public event PageEventHandler PageDeleted;
		public event EventHandler ActivePageChanged;

		public SLEDPage ActivePage
		{
			// Throws if the active index is outside the page list.
			get { return m_PageList[m_iActivePage]; }
		}

		public SLEDPageCollection Pages
		{
			get { return m_PageList; }
		}

		public int ActiveIndex
		{
			get { return m_iActivePage; }
			set
			{
				// The event fires on every assignment, even when the value is the same.
				m_iActivePage = value;

				if (ActivePageChanged != null)
				{
					ActivePageChanged(this, new EventArgs());
				}
			}
		}

		public void RemoveReferencesTo(ITraitHolder th)
		{
			foreach (SLEDPage thePage in Pages)
			{
				thePage.RemoveReferencesTo(th);
			}
		}

		public void ReplaceReferencesTo(ITraitHolder primary, ITraitHolder newcomer)
		{
			foreach (SLEDPage thePage in Pages)
			{
				thePage.ReplaceReferencesTo(primary, newcomer);
			}
		}

		public string SuggestedName
		{
			get { return DataLabel.Logic; }
		}

		/// <summary>
		/// Perform validation checking on all nodes
		/// </summary>
		public bool Validate()
		{
			bool success = true;

			ErrorList.Clear();

			if (MainForm.theForm != null &&
				MainForm.theForm.MissionPropertiesDlg != null)
			{
				if (!MainForm.theForm.MissionPropertiesDlg.IsValid())
				{
					success = false;
					((GartaRa.Tools.SLED.Diagnostics.ErrorList)ErrorList).Add(MainForm.theForm.MissionPropertiesDlg.Error);
				}
			}

			foreach (SLEDPage thePage in Pages)
			{
				if (!thePage.Validate())
				{
					success = false;

					// copy the errors from the page to the game level
					thePage.ErrorList.CopyTo(ErrorList);

					// clear the list, as it is contained in the main list
					thePage.ErrorList.Clear();
				}
			}

			return success;
		}

		public void Serialize(XmlNode kParent)
		{
			Pages.Serialize(XmlHelper.SafeCreateElement(kParent, DataLabel.Pages));
		}

		public void Unserialize(XmlNode kParent, GartaRa.Common.Collections.ObjectDepot depot)
		{
			// Clears first because the collection appends what it loads. The constructor's default
			// page would otherwise remain.
			Pages.Clear();
			Pages.Unserialize(XmlHelper.SafeSelectElement(kParent, DataLabel.Pages), depot);
		}

		/// <summary>
		/// Fixup any references that might have changed because of unserialization. Also
		/// attempts to fix up SLED-specific values.
		/// </summary>
		/// <param name="doc">Document obtained after all nodes have been unserialized</param>
		/// <param name="depot">Depot we used to store all the unserialized objects in</param>
		public void FixupRefs(SLEDDoc doc, GartaRa.Common.Collections.ObjectDepot depot)
		{
			Pages.FixupRefs(doc, depot);
		}
	}
}
