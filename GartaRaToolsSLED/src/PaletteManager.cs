/*
 * Hosts dockable palette windows on an MDI form and mirrors each one as a toggle item in a menu.
 * Every AddPalette overload funnels into the six-argument version, which docks the control, adds a
 * menu item whose text is the palette name and records that item in PaletteNameToMenu. The popup,
 * click and visibility handlers later find the palette again by that same text. Activating an MDI
 * child updates Document, which raises DocumentChanged so listeners can follow the active view.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using Crownwood.Magic.Docking;
using Crownwood.Magic.Common;

using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Summary description for PaletteManager.
	/// </summary>
	public class PaletteManager
	{
		#region Type declarations ////////////////////////////////////////////////
		/// <summary>
		/// Carries the newly current document, or null when no view is active.
		/// </summary>
		public class DocumentChangedEventArgs : EventArgs
		{
			public SLEDDoc document;
		}

		public delegate void DocumentChangedHandler(object source, DocumentChangedEventArgs e);

		/// <summary>
		/// The first five members are cast directly to the docking library's State by underlying
		/// value. Ignore means no explicit dock state and is never cast.
		/// </summary>
		public enum DockState
		{
			Floating,
			Top,
			Bottom,
			Left,
			Right,
			Ignore,
		};
		#endregion ///////////////////////////////////////////////////////////////

		#region Events ///////////////////////////////////////////////////////////
		public event DocumentChangedHandler DocumentChanged;
		#endregion ///////////////////////////////////////////////////////////////

		#region Member vars //////////////////////////////////////////////////////
		private SLEDDoc m_kDocument = null;

		private DockingManager dockingManager;
		private MenuItem paletteMenu;

		private Hashtable PaletteNameToMenu = new Hashtable();
		#endregion	//////////////////////////////////////////////////////////////

		public PaletteManager(Form host, MenuItem menu)
		{
			dockingManager = new DockingManager(host, VisualStyle.IDE);

			paletteMenu = menu;
			paletteMenu.Popup += new EventHandler(paletteMenu_Popup);

			host.MdiChildActivate += new EventHandler(OnMdiChildActivate);
		}

		/// <summary>
		/// Writes the docking layout as ASCII into a memory stream, parses it into an XmlDocument
		/// and stores it under PaletteManager.Configs plus the tag. RestoreWindowConfiguration
		/// called with the same tag finds it there.
		/// </summary>
		public void SaveWindowConfiguration(string sTag)
		{
			MemoryStream memStream = new MemoryStream();
			dockingManager.SaveConfigToStream(memStream, System.Text.Encoding.ASCII);
			
			// ToArray holds the written bytes alone, without the buffer's unused capacity.
			MemoryStream newMemStream = new MemoryStream(memStream.ToArray());
			XmlDocument inDoc = new XmlDocument();
			// Load throws if the written layout is not well-formed XML, and then nothing is
			// stored.
			inDoc.Load(newMemStream);

			Preferences.Store("PaletteManager.Configs." + sTag, inDoc);		
		}

		public void RestoreWindowConfiguration(string sTag)
		{
			XmlDocument inDoc = (XmlDocument) Preferences.Retrieve("PaletteManager.Configs." + sTag);

			// A tag that was never saved yields null, and the current layout is left untouched.
			if (inDoc != null)
			{
				MemoryStream memStream = new MemoryStream();
				inDoc.Save(memStream);
				// Save leaves the position at the end of the stream, so without this rewind the
				// load would find no data.
				memStream.Position = 0;

				dockingManager.LoadConfigFromStream(memStream);
			}
		}

		public void OnMdiChildActivate(object source, EventArgs e)
		{
			// Expects every MDI child to be a SLEDView. When no child is active, the document
			// becomes null.
			Form activeWindow = ((Form)source).ActiveMdiChild;

			if (activeWindow != null)
			{
				this.Document = ((SLEDView) activeWindow).Document;
			}
			else
			{
				this.Document = null;
			}
		}

		public SLEDDoc Document
		{
			get { return m_kDocument; }
			set 
			{ 
				// Assigning the same document again raises nothing. Going from a document to null
				// does raise the event, with a null document.
				bool bDocChanged = (m_kDocument != value);

				m_kDocument = value;

				if (bDocChanged && DocumentChanged != null)
				{
					DocumentChangedEventArgs eventArgs = new DocumentChangedEventArgs();
					eventArgs.document = m_kDocument;

					DocumentChanged(this, eventArgs); // fire the event
				}
			}
		}

		///////////////////////////////////////////////////////////////////////////////////////////////
		public Crownwood.Magic.Docking.WindowContent AddPalette(
		/*  args */ Control control, string sPaletteName)
		{
			return AddPalette(control, sPaletteName, DockState.Ignore, null, null, 0);
		}

		public Crownwood.Magic.Docking.WindowContent AddPalette(
		/*  args */ Control control, string sPaletteName, DockState dockState)
		{
			return AddPalette(control, sPaletteName, dockState, null, null, 0);
		}

		public Crownwood.Magic.Docking.WindowContent AddPalette(
		/*  args */ Control control, string sPaletteName, Crownwood.Magic.Docking.WindowContent tabPartner)
		{
			return AddPalette(control, sPaletteName, DockState.Ignore, tabPartner, null, 0);
		}

		public Crownwood.Magic.Docking.WindowContent AddPalette(
		/*  args */ Control control, string sPaletteName, Crownwood.Magic.Docking.Zone zone)
		{
			return AddPalette(control, sPaletteName, DockState.Ignore, null, zone, 0);
		}

		public Crownwood.Magic.Docking.WindowContent AddPalette(
		/*  args */ Control control, string sPaletteName, DockState dockState, Crownwood.Magic.Docking.WindowContent wc, Crownwood.Magic.Docking.Zone zone, int iZoneIndex)
		{
			// Placement is chosen in this order: an explicit dock state, then tabbing into wc,
			// then zone at iZoneIndex, and otherwise the default show.
			Crownwood.Magic.Docking.Content content = dockingManager.Contents.Add(control, sPaletteName);
			// This is the size the palette takes when floated: 128 wide and 256 tall.
			content.FloatingSize = new Size(128, 256);

			if (dockState != DockState.Ignore)
			{
				dockingManager.AddContentWithState(content, (Crownwood.Magic.Docking.State)dockState);
			}
			else if (wc != null)
			{
				dockingManager.AddContentToWindowContent(content, wc);
			}
			else if (zone != null)
			{
				dockingManager.AddContentToZone(content, zone, iZoneIndex);
			}
			else
			{
				dockingManager.ShowContent(content);
			}

			MenuItem newMenu = new MenuItem(sPaletteName, new EventHandler(menuItem_Click));
			paletteMenu.MenuItems.Add(newMenu);

			// Hashtable.Add throws on a repeated palette name, after the content and menu item
			// have already been added.
			PaletteNameToMenu.Add(sPaletteName, newMenu);

			// A caller can pass the returned window content as tabPartner to a later call, which
			// tabs the next palette alongside this one.
			return content.ParentWindowContent;
		}

		private void paletteMenu_Popup(object sender, EventArgs e)
		{
			Content content;

			// check the menu items of the palettes that are visible; under Mono the menu that pops
			// up is a copy merged with the active view's menu, so its own items are checked
			foreach (MenuItem menuItem in ((MenuItem) sender).MenuItems)
			{
				// AddPalette set the item text to the palette name, so the text also serves as the
				// content key.
				content = dockingManager.Contents[menuItem.Text];
				menuItem.Checked = content.Visible;
			}
		}

		private void menuItem_Click(object sender, EventArgs e)
		{
			MenuItem menuItem = (MenuItem) sender;

			Content content = dockingManager.Contents[menuItem.Text];
			
			// toggle the visibility of the palette
			if (content.Visible)
			{
				dockingManager.HideContent(content);
			}
			else
			{
				dockingManager.ShowContent(content);
			}
		}

		/// <summary>
		/// Unlike a menu click, this also hides the palette's menu item, so a palette hidden here
		/// cannot be reopened from the menu until it is shown here again. An unknown name is passed
		/// over by both null checks.
		/// </summary>
		public void SetPaletteVisibility(string sPaletteName, bool bVisible)
		{
			Content content = dockingManager.Contents[sPaletteName];

			// show/hide the palette
			if (content != null)
			{
				if (bVisible)
					dockingManager.ShowContent(content);
				else
					dockingManager.HideContent(content);
			}

			// show/hide the menu item
			MenuItem menu = (MenuItem) PaletteNameToMenu[sPaletteName];

			if (menu != null)
			{
				menu.Visible = bVisible;
			}
		}
	}
}
