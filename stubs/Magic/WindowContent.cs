// Stands in for the Crownwood "Magic" docking library (Crownwood.Magic.Docking), which no registry
// serves. Written from SLED's callers: only the members they use.

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.Magic.Docking
{
	/// <summary>
	/// A tab group: one tab page for each visible content it holds.
	/// </summary>
	public class WindowContent : TabControl
	{
		internal ArrayList m_contents = new ArrayList();
		private Zone m_zone;

		internal WindowContent(Zone zone)
		{
			m_zone = zone;
		}

		public Zone ParentZone
		{
			get { return m_zone; }
		}

		internal bool HasVisible
		{
			get
			{
				foreach (Content content in m_contents)
				{
					if (content.m_visible)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Rebuilds the tab pages from the visible contents, keeping the selected one.
		/// </summary>
		internal void UpdateTabs()
		{
			// Under Mono a tab control takes the focus when its selection is set, which would
			// pull it out of the active view; disabled meanwhile, it cannot.
			bool bKeepFocus = !ContainsFocus;
			if (bKeepFocus)
				Enabled = false;

			TabPage selected = SelectedTab;
			TabPages.Clear();
			foreach (Content content in m_contents)
			{
				if (content.m_visible)
					TabPages.Add(content.m_page);
			}
			if (selected != null && TabPages.Contains(selected))
				SelectedTab = selected;
			Visible = HasVisible;

			if (bKeepFocus)
				Enabled = true;
		}
	}

	/// <summary>
	/// A column (or row, at the top and bottom) of tab groups stacked at one edge of the host,
	/// with a Splitter to size it; or the body of a floating tool window.
	/// </summary>
	public class Zone : Panel
	{
		#region Member vars //////////////////////////////////////////////////////
		internal State m_state;
		internal ArrayList m_windows = new ArrayList();
		internal Splitter m_splitter = null;
		internal Form m_float = null;
		#endregion ///////////////////////////////////////////////////////////////

		internal Zone(State state)
		{
			m_state = state;
		}

		internal void Insert(WindowContent wc, int index)
		{
			m_windows.Insert(Math.Min(index, m_windows.Count), wc);
			Controls.Add(wc);
		}

		/// <summary>
		/// Shows the zone, with its splitter or tool window, while any content in it is visible.
		/// </summary>
		internal void UpdateShown()
		{
			bool bShown = false;
			foreach (WindowContent wc in m_windows)
				bShown |= wc.HasVisible;

			Visible = bShown;
			if (m_splitter != null)
				m_splitter.Visible = bShown;
			// The tool window shows before its tabs are filled: under Mono a tab page moved into a
			// window not yet shown stays blank.
			if (m_float != null)
				m_float.Visible = bShown;

			foreach (WindowContent wc in m_windows)
			{
				wc.UpdateTabs();
				if (m_float != null && wc.TabCount > 0 && m_float.Text == "")
					m_float.Text = wc.TabPages[0].Text;
			}
			PerformLayout();
		}

		/// <summary>
		/// The visible tab groups share the zone equally, side by side at the top and bottom
		/// edges and one above the other elsewhere.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			ArrayList shown = new ArrayList();
			foreach (WindowContent wc in m_windows)
			{
				if (wc.HasVisible)
					shown.Add(wc);
			}

			bool bAcross = (m_state == State.DockTop || m_state == State.DockBottom);
			Rectangle r = DisplayRectangle;
			int n = shown.Count;
			for (int i = 0; i < n; i++)
			{
				if (bAcross)
					((Control)shown[i]).Bounds = new Rectangle(r.X + r.Width * i / n, r.Y, r.Width / n, r.Height);
				else
					((Control)shown[i]).Bounds = new Rectangle(r.X, r.Y + r.Height * i / n, r.Width, r.Height / n);
			}
			base.OnLayout(e);
		}
	}
}
