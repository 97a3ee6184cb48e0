// Stands in for the Crownwood "Magic" docking library (Crownwood.Magic.Docking), which no registry
// serves. Written from SLED's callers: only the members they use, docking with plain Windows Forms.

using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Crownwood.Magic.Common;

namespace Crownwood.Magic.Docking
{
	/// <summary>
	/// Where a new zone goes. PaletteManager.DockState casts to it, so the order must stay.
	/// </summary>
	public enum State
	{
		Floating,
		DockTop,
		DockBottom,
		DockLeft,
		DockRight,
	}

	/// <summary>
	/// Docks contents into the host: each edge zone is a panel docked to a side of the host with a
	/// Splitter; a floating zone fills a tool window owned by the host's form.
	/// </summary>
	public class DockingManager
	{
		#region Member vars //////////////////////////////////////////////////////
		private static readonly DockStyle[] ms_docks = { DockStyle.Fill, DockStyle.Top, DockStyle.Bottom, DockStyle.Left, DockStyle.Right };

		private ContainerControl m_host;
		private ContentCollection m_contents = new ContentCollection();
		// zones in the order they were made, which is also their nesting order at the edges
		private ArrayList m_zones = new ArrayList();
		#endregion ///////////////////////////////////////////////////////////////

		public DockingManager(ContainerControl host, VisualStyle style)
		{
			m_host = host;
		}

		public ContentCollection Contents
		{
			get { return m_contents; }
		}

		#region Placement ////////////////////////////////////////////////////////
		/// <summary>
		/// Shows the content alone in a new zone, at an edge or floating.
		/// </summary>
		public WindowContent AddContentWithState(Content content, State state)
		{
			Zone zone = CreateZone(state);
			if (zone.m_float != null)
				zone.m_float.ClientSize = content.FloatingSize;
			return AddContentToZone(content, zone, 0);
		}

		/// <summary>
		/// Shows the content as a further tab of the group.
		/// </summary>
		public WindowContent AddContentToWindowContent(Content content, WindowContent wc)
		{
			Place(content, wc, true);
			return wc;
		}

		/// <summary>
		/// Shows the content in a new tab group, stacked in the zone at the index.
		/// </summary>
		public WindowContent AddContentToZone(Content content, Zone zone, int index)
		{
			WindowContent wc = new WindowContent(zone);
			zone.Insert(wc, index);
			Place(content, wc, true);
			return wc;
		}

		/// <summary>
		/// Shows the content where it was hidden; one never placed docks at the left.
		/// </summary>
		public bool ShowContent(Content content)
		{
			if (content.m_window == null)
			{
				AddContentWithState(content, State.DockLeft);
			}
			else
			{
				content.m_visible = true;
				content.m_window.ParentZone.UpdateShown();
			}
			return true;
		}

		public void HideContent(Content content)
		{
			content.m_visible = false;
			if (content.m_window != null)
				content.m_window.ParentZone.UpdateShown();
		}

		private void Place(Content content, WindowContent wc, bool bVisible)
		{
			Detach(content);
			content.m_window = wc;
			content.m_visible = bVisible;
			wc.m_contents.Add(content);
			wc.ParentZone.UpdateShown();
		}

		/// <summary>
		/// Takes the content out of its tab group; a group or zone left empty goes.
		/// </summary>
		private void Detach(Content content)
		{
			WindowContent wc = content.m_window;
			if (wc == null)
				return;

			content.m_window = null;
			wc.m_contents.Remove(content);
			wc.TabPages.Remove(content.m_page);

			Zone zone = wc.ParentZone;
			if (wc.m_contents.Count == 0)
			{
				zone.m_windows.Remove(wc);
				zone.Controls.Remove(wc);
			}
			if (zone.m_windows.Count == 0)
				RemoveZone(zone);
			else
				zone.UpdateShown();
		}

		private Zone CreateZone(State state)
		{
			Zone zone = new Zone(state);
			zone.Dock = ms_docks[(int)state];
			if (state == State.Floating)
			{
				Form form = new Form();
				form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
				form.ShowInTaskbar = false;
				form.Owner = m_host.FindForm();
				// beside the host where the screen has room, clear of its palettes and its view
				form.StartPosition = FormStartPosition.Manual;
				form.Location = new Point(Math.Min(form.Owner.Right, Screen.FromControl(form.Owner).WorkingArea.Right - form.Width), form.Owner.Top);
				form.Controls.Add(zone);
				form.FormClosing += new FormClosingEventHandler(OnFloatClosing);
				zone.m_float = form;
			}
			else
			{
				zone.Size = new Size(200, 150);
				zone.m_splitter = new Splitter();
				zone.m_splitter.Dock = zone.Dock;
				// the control added last docks first, so the zone lies outside its splitter
				m_host.Controls.Add(zone.m_splitter);
				m_host.Controls.Add(zone);

				// As in the library, a new zone is the innermost: it docks after the zones made
				// before it, so it goes below all of them in the child order.
				int iInner = m_host.Controls.Count;
				foreach (Zone other in m_zones)
				{
					if (other.m_splitter != null)
						iInner = Math.Min(iInner, m_host.Controls.GetChildIndex(other.m_splitter));
				}
				if (iInner < m_host.Controls.Count)
				{
					m_host.Controls.SetChildIndex(zone, iInner);
					m_host.Controls.SetChildIndex(zone.m_splitter, iInner);
				}
			}
			m_zones.Add(zone);
			return zone;
		}

		private void RemoveZone(Zone zone)
		{
			m_zones.Remove(zone);
			if (zone.m_float != null)
			{
				zone.m_float.Controls.Remove(zone);
				zone.m_float.Dispose();
			}
			else
			{
				m_host.Controls.Remove(zone);
				m_host.Controls.Remove(zone.m_splitter);
			}
		}

		/// <summary>
		/// Closing a tool window by hand hides its contents instead.
		/// </summary>
		private void OnFloatClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason != CloseReason.UserClosing)
				return;

			e.Cancel = true;
			Zone zone = (Zone)((Form)sender).Controls[0];
			foreach (WindowContent wc in zone.m_windows)
			{
				foreach (Content content in wc.m_contents)
					content.m_visible = false;
			}
			zone.UpdateShown();
		}
		#endregion ///////////////////////////////////////////////////////////////

		#region Configuration ////////////////////////////////////////////////////
		/// <summary>
		/// Writes the layout as XML: each zone (its state and bounds) with its tab groups, and in
		/// them each content's title and whether it shows.
		/// </summary>
		public void SaveConfigToStream(Stream stream, Encoding encoding)
		{
			XmlTextWriter writer = new XmlTextWriter(stream, encoding);
			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			writer.WriteStartElement("DockingConfig");
			foreach (Zone zone in m_zones)
			{
				Rectangle r = (zone.m_float != null) ? zone.m_float.Bounds : zone.Bounds;
				writer.WriteStartElement("Zone");
				writer.WriteAttributeString("state", zone.m_state.ToString());
				writer.WriteAttributeString("x", XmlConvert.ToString(r.X));
				writer.WriteAttributeString("y", XmlConvert.ToString(r.Y));
				writer.WriteAttributeString("w", XmlConvert.ToString(r.Width));
				writer.WriteAttributeString("h", XmlConvert.ToString(r.Height));
				foreach (WindowContent wc in zone.m_windows)
				{
					writer.WriteStartElement("Window");
					foreach (Content content in wc.m_contents)
					{
						writer.WriteStartElement("Content");
						writer.WriteAttributeString("title", content.Title);
						writer.WriteAttributeString("visible", XmlConvert.ToString(content.m_visible));
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();
		}

		/// <summary>
		/// Puts every content named in the layout back as it was saved; others stay where they are.
		/// </summary>
		public void LoadConfigFromStream(Stream stream)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(stream);

			// Under Mono, moving a palette that holds the focus can activate another MDI child;
			// the one that was active is made active again at the end.
			Form host = m_host as Form;
			Form active = (host != null) ? host.ActiveMdiChild : null;

			foreach (XmlElement element in doc.SelectNodes("//Content"))
			{
				Content content = m_contents[element.GetAttribute("title")];
				if (content != null)
					Detach(content);
			}

			foreach (XmlElement zoneElement in doc.DocumentElement.SelectNodes("Zone"))
			{
				Zone zone = CreateZone((State)Enum.Parse(typeof(State), zoneElement.GetAttribute("state")));
				Rectangle r = new Rectangle(
					XmlConvert.ToInt32(zoneElement.GetAttribute("x")), XmlConvert.ToInt32(zoneElement.GetAttribute("y")),
					XmlConvert.ToInt32(zoneElement.GetAttribute("w")), XmlConvert.ToInt32(zoneElement.GetAttribute("h")));
				if (zone.m_float != null)
				{
					zone.m_float.StartPosition = FormStartPosition.Manual;
					zone.m_float.Bounds = r;
				}
				else
				{
					zone.Size = r.Size;
				}

				foreach (XmlElement windowElement in zoneElement.SelectNodes("Window"))
				{
					WindowContent wc = null;
					foreach (XmlElement element in windowElement.SelectNodes("Content"))
					{
						Content content = m_contents[element.GetAttribute("title")];
						if (content == null)
							continue;
						if (wc == null)
						{
							wc = new WindowContent(zone);
							zone.Insert(wc, zone.m_windows.Count);
						}
						Place(content, wc, XmlConvert.ToBoolean(element.GetAttribute("visible")));
					}
				}
				if (zone.m_windows.Count == 0)
					RemoveZone(zone);
			}

			if (active != null && host.ActiveMdiChild != active)
				active.Activate();
		}

		public void SaveConfigToFile(string sFilename)
		{
			using (FileStream stream = new FileStream(sFilename, FileMode.Create))
			{
				SaveConfigToStream(stream, Encoding.UTF8);
			}
		}

		/// <summary>
		/// Throws FileNotFoundException when there is no such file.
		/// </summary>
		public void LoadConfigFromFile(string sFilename)
		{
			using (FileStream stream = new FileStream(sFilename, FileMode.Open, FileAccess.Read))
			{
				LoadConfigFromStream(stream);
			}
		}

		public byte[] SaveConfigToArray()
		{
			MemoryStream stream = new MemoryStream();
			SaveConfigToStream(stream, Encoding.UTF8);
			return stream.ToArray();
		}

		public void LoadConfigFromArray(byte[] config)
		{
			LoadConfigFromStream(new MemoryStream(config));
		}
		#endregion ///////////////////////////////////////////////////////////////
	}
}
