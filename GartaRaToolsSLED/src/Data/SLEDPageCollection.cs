using System.Collections;
using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// The logic pages of a document, in order. Renaming a page raises ItemNameChanged.
	/// </summary>
	public class SLEDPageCollection : CollectionBase, INameableCollection
	{
		public event NameChangeEventHandler ItemNameChanged;

		private NameChangeEventHandler m_kNameChangedHandler;

		public SLEDPageCollection()
		{
			m_kNameChangedHandler = new NameChangeEventHandler(Page_NameChanged);
		}

		public SLEDPage this[int index]
		{
			get { return (SLEDPage)List[index]; }
		}

		public void Add(SLEDPage page)
		{
			List.Add(page);
		}

		public int IndexOf(SLEDPage page)
		{
			return List.IndexOf(page);
		}

		public void Remove(int index)
		{
			List.RemoveAt(index);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			((SLEDPage)value).NameChanged += m_kNameChangedHandler;
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			((SLEDPage)value).NameChanged -= m_kNameChangedHandler;
		}

		private void Page_NameChanged(object sender, NameChangeEventArgs e)
		{
			if (ItemNameChanged != null)
			{
				ItemNameChanged(this, e);
			}
		}

		#region Serialization
		/// <summary>
		/// Pages are matched to the existing page elements by position, so the order survives a
		/// rename; surplus elements are removed.
		/// </summary>
		public void Serialize(XmlNode kParent)
		{
			for (int i = 0; i < Count; i++)
			{
				this[i].Serialize(XmlHelper.SafeCreateElement(kParent, DataLabel.Page + "[" + (i + 1) + "]"));
			}

			XmlNodeList pageNodes = kParent.SelectNodes(DataLabel.Page);
			for (int i = Count; i < pageNodes.Count; i++)
			{
				kParent.RemoveChild(pageNodes[i]);
			}
		}

		/// <summary>
		/// Appends the pages read, after the ones already held.
		/// </summary>
		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			foreach (XmlNode pageNode in kParent.SelectNodes(DataLabel.Page))
			{
				SLEDPage page = new SLEDPage(string.Empty);
				page.Unserialize(pageNode, depot);
				Add(page);
			}
		}

		/// <summary>
		/// Makes each page active in turn while its links are resolved, then the first page.
		/// </summary>
		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			for (int i = 0; i < Count; i++)
			{
				doc.Logic.ActiveIndex = i;
				this[i].FixupRefs(doc, depot);
			}
			doc.Logic.ActiveIndex = 0;
		}
		#endregion
	}
}
