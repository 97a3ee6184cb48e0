using System;
using System.Windows.Forms;
using System.Collections;

using Crownwood.Magic.Docking;

namespace GartaRa.Common.Controls.Palettes
{
    /// <summary>
    /// Wraps a DockingManager on the host form and keeps one toggle item per palette in the given
    /// menu, keyed by palette title.
    /// </summary>
    public class PaletteManager
    {
        public PaletteManager(Form host, MenuItem menu)
        {
            // The host must be a ContainerControl; any other Form subclass fails this cast in the
            // constructor.
            dockingManager = new DockingManager((ContainerControl)host, Crownwood.Magic.Common.VisualStyle.IDE);
            paletteMenu = menu;
            // Check marks are refreshed each time the menu opens rather than tracked on every show
            // or hide.
            paletteMenu.Popup += new EventHandler(paletteMenu_Popup);
        }

        public void SaveSettings(string sFilename)
        {
            dockingManager.SaveConfigToFile(sFilename);
        }

        /// <summary>
        /// A missing file leaves the current layout as is; other load errors still propagate.
        /// </summary>
        public void LoadSettings(string sFilename)
        {
            // try to load the contents of the TeslaEditor.palettes file.  If it doesn't exist yet, ignore the error.
            try
            {
                dockingManager.LoadConfigFromFile(sFilename);
            }
            catch (System.IO.FileNotFoundException)
            {
            }
        }

        /// <summary>
        /// Snapshots live only in memory under the given tag, and saving again under the same tag
        /// replaces the earlier one.
        /// </summary>
        public void SaveWindowConfiguration(string sTag)
        {
            // just store a plain old memory copy for this configuration
            byte[] baConfig = dockingManager.SaveConfigToArray();
            WindowConfigurations[sTag] = baConfig;
        }

        public void RestoreWindowConfiguration(string sTag)
        {
            // An unknown tag is ignored and the layout stays unchanged.
            if (WindowConfigurations.ContainsKey(sTag))
            {
                byte[] baConfig = (byte[])WindowConfigurations[sTag];
                dockingManager.LoadConfigFromArray(baConfig);
            }
        }
 
        // dock me wherever
        public WindowContent AddPalette(Control control, string sPaletteName)
        {
            return AddPalette(control, sPaletteName, DockState.Ignore, null, null, 0);
        }

        // specify an initial state 
        public WindowContent AddPalette(Control control, string sPaletteName, DockState dockState)
        {
            return AddPalette(control, sPaletteName, dockState, null, null, 0);
        }

        // dock it initially on a particular tab
        public WindowContent AddPalette(Control control, string sPaletteName, WindowContent tabPartner)
        {
            return AddPalette(control, sPaletteName, DockState.Ignore, tabPartner, null, 0);
        }

        // dock it initially on a particular zone
        public WindowContent AddPalette(Control control, string sPaletteName, Zone zone)
        {
            return AddPalette(control, sPaletteName, DockState.Ignore, null, zone, 0);
        }

        // This version does almost all the work of adding a new palette item to the palette and the palette menu
        // you should not have to call this manually, select one of the less complicated AddPalette functions
        // above.
        public WindowContent AddPalette(Control control, string sPaletteName, DockState dockState, WindowContent wc, Zone zone, int iZoneIndex)
        {
            // create the content item
            Content containerContent = dockingManager.Contents.Add(control, sPaletteName);
            // The control's current size becomes its floating size, so size it before adding.
            containerContent.FloatingSize = control.Size;

            // now put it somewhere
            if (dockState != DockState.Ignore)
            {
                // The cast relies on DockState values lining up with State by position; Ignore
                // must stay last and is never cast.
                dockingManager.AddContentWithState(containerContent, (State)dockState); 
            }
            else if (wc != null)
            {
                dockingManager.AddContentToWindowContent(containerContent, wc);
            }
            else if (zone != null)
            {
                dockingManager.AddContentToZone(containerContent, zone, iZoneIndex);
            }
            else
            {
                dockingManager.ShowContent(containerContent);
            }

            MenuItem mi = new MenuItem(sPaletteName, new EventHandler(menuItem_Click));
            paletteMenu.MenuItems.Add(mi);
            // Palette names must be unique: Hashtable.Add throws on a duplicate name after the
            // content and menu item have already been added.
            PaletteNameToMenu.Add(sPaletteName, mi);

            // Returned so callers can tab further palettes alongside this one.
            return containerContent.ParentWindowContent;
        }
        
        private void paletteMenu_Popup(object sender, EventArgs e)
        {
            foreach (Content c in dockingManager.Contents)
            {
                // Every docking content title needs a menu entry, otherwise the cast yields null
                // and setting Checked throws.
                MenuItem mi = (MenuItem)PaletteNameToMenu[c.Title];
                mi.Checked = c.Visible;
            }
        }

        private void menuItem_Click(object sender, EventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            // Looks the content up by the menu text, which equals the palette title.
            Content c = dockingManager.Contents[mi.Text];
            if (c.Visible)
                dockingManager.HideContent(c);
            else
                dockingManager.ShowContent(c);
        }

        public enum DockState { Floating, Top, Bottom, Left, Right, Ignore };

        private DockingManager dockingManager;
        private MenuItem paletteMenu;

        private Hashtable WindowConfigurations = new Hashtable();
        private Hashtable PaletteNameToMenu = new Hashtable();
    }
}
