// Stands in for the Crownwood "Magic" docking library (Crownwood.Magic.Docking), which no registry
// serves. Written from SLED's callers: only the members they use.

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Docking
{
	/// <summary>
	/// One palette: a titled control, shown as a tab page of a WindowContent.
	/// </summary>
	public class Content
	{
		#region Member vars //////////////////////////////////////////////////////
		private string m_title;
		private Size m_floatingSize = new Size(150, 200);

		internal bool m_visible = false;
		internal WindowContent m_window = null;
		internal TabPage m_page;
		#endregion ///////////////////////////////////////////////////////////////

		internal Content(Control control, string title)
		{
			m_title = title;
			m_page = new TabPage(title);
			Form form = control as Form;
			if (form != null)
			{
				// A palette that is a Form lives inside the tab page, not as a window of its own.
				form.TopLevel = false;
				form.FormBorderStyle = FormBorderStyle.None;
				form.Visible = true;
			}
			control.Dock = DockStyle.Fill;
			m_page.Controls.Add(control);
		}

		public string Title
		{
			get { return m_title; }
		}

		/// <summary>
		/// Whether the palette is shown; false until it is first placed.
		/// </summary>
		public bool Visible
		{
			get { return m_visible; }
		}

		/// <summary>
		/// Client size of the tool window when the content is first floated.
		/// </summary>
		public Size FloatingSize
		{
			get { return m_floatingSize; }
			set { m_floatingSize = value; }
		}

		/// <summary>
		/// The tab group holding the content; it is kept while the content is hidden, so that
		/// showing it again puts it back in place. Null until the content is placed.
		/// </summary>
		public WindowContent ParentWindowContent
		{
			get { return m_window; }
		}
	}

	/// <summary>
	/// The contents of a DockingManager, in the order they were added.
	/// </summary>
	public class ContentCollection : IEnumerable
	{
		private ArrayList m_list = new ArrayList();

		public Content Add(Control control, string title)
		{
			Content content = new Content(control, title);
			m_list.Add(content);
			return content;
		}

		/// <summary>
		/// The content with this title, or null if there is none.
		/// </summary>
		public Content this[string title]
		{
			get
			{
				foreach (Content content in m_list)
				{
					if (content.Title == title)
						return content;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}
	}
}
