/*
 * Lists the pages of the current document's GameLogic and keeps the list box selection and the
 * logic's ActiveIndex in step in both directions. Document switches arrive from the main form's
 * PaletteManager, and the Logic setter moves the four event subscriptions from the old logic to
 * the new one. Page additions, deletions and renames rebuild the whole list. The m_bIssuingChange
 * flag marks changes that started in the list box, so the echoed ActivePageChanged event does not
 * set the selection back. A context menu adds, renames or deletes the active page, and a right
 * click first makes the clicked page active.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Common;

namespace GartaRa.Tools.SLED.Controls
{
	/// <summary>
	/// Summary description for PageNavigator.
	/// </summary>

    public class PageNavigator : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.ListBox listBoxPages;
        private System.Windows.Forms.ContextMenu pageContextMenu;
        private System.Windows.Forms.MenuItem menuNewPage;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuRenamePage;
        private System.Windows.Forms.MenuItem menuDeletePage;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        private GameLogic m_Logic = null;

        /// <summary>
        /// The handlers are created once, and the same instances are used to subscribe and to
        /// unsubscribe.
        /// </summary>
        private PageEventHandler PageAddedHandler = null;
        private PageEventHandler PageDeletedHandler = null;
        private EventHandler     PageChangedHandler = null;
        private NameChangeEventHandler PageNameChangedHandler = null;
        
        /// <summary>
        /// True only while the list box is pushing its selection into the logic.
        /// </summary>
        private bool m_bIssuingChange = false;

        public PageNavigator()
        {
            InitializeComponent();
            // Disabled until a logic is attached.
            listBoxPages.Enabled = false;
            PageAddedHandler = new PageEventHandler(Logic_PageAdded);
            PageDeletedHandler = new PageEventHandler(Logic_PageDeleted);
            PageChangedHandler = new EventHandler(Logic_PageChanged);
            PageNameChangedHandler = new NameChangeEventHandler(Pages_ItemNameChanged);
            
            // Requires MainForm.theForm and its PaletteManager to exist before this control is
            // built.
            MainForm.theForm.PaletteManager.DocumentChanged += new PaletteManager.DocumentChangedHandler(OnDocumentChanged);

        }

        public void OnDocumentChanged(object source, PaletteManager.DocumentChangedEventArgs e)
        {
            // With no document the logic is detached, which clears and disables the list.
            if (e.document == null)
            {
                Logic = null;
                return;
            }
            Logic = e.document.Logic;
        }

        public GameLogic Logic
        {
            get 
            { 
                return m_Logic; 
            }
            set
            {
                // Remove events from old logic first
                if (m_Logic != null)
                {
                    // Old subscriptions are removed first so events from a previous document no
                    // longer reach this list.
                    m_Logic.PageAdded -= PageAddedHandler;
                    m_Logic.PageDeleted -= PageDeletedHandler;
                    m_Logic.ActivePageChanged -= PageChangedHandler;
                    m_Logic.Pages.ItemNameChanged -= PageNameChangedHandler;
                }

                m_Logic = value;
                if (m_Logic == null)
                {
                    ClearPages();
                }
                listBoxPages.Enabled = (m_Logic != null);

                // Add events to new logic
                if (m_Logic != null)
                {
                    // The list is filled before subscribing, and filling it also sets the logic's
                    // active page to the first page.
                    RefreshPageControl();

                    m_Logic.PageAdded += PageAddedHandler;
                    m_Logic.PageDeleted += PageDeletedHandler;
                    m_Logic.ActivePageChanged += PageChangedHandler;
                    m_Logic.Pages.ItemNameChanged += PageNameChangedHandler;
                }
            }
        }

        // EVENTS RECEIVED FROM THE LOGIC

        private void Logic_PageAdded(object sender, PageEventArgs e)
        {
            RefreshPageControl();
        }

        private void Logic_PageDeleted(object sender, PageEventArgs e)
        {
            RefreshPageControl();
        }

        private void Logic_PageChanged(object sender, EventArgs e)
        {
            // Skipped when this list caused the change, since its selection already matches.
            if (!m_bIssuingChange)
            {
                SelectActivePage();
            }
        }

        private void Pages_ItemNameChanged(object sender, NameChangeEventArgs e)
        {
            // A rename changes only the display text, but the list is rebuilt anyway, which also
            // moves the active page back to the first.
            RefreshPageControl();
        }

        public void ClearPages()
        {
            listBoxPages.Items.Clear();
        }

        // PAGE CONTROL

        protected void RefreshPageControl()
        {
            // Pages are added as objects, and the list box shows each one through its ToString.
            listBoxPages.Items.Clear();
            listBoxPages.BeginUpdate();

            foreach (SLEDPage page in Logic.Pages)
            {
                listBoxPages.Items.Add(page);
            }

            // Every rebuild ends with the first page active, whichever page was active before.
            SelectFirstPage();

            listBoxPages.EndUpdate();
        }

        private void SelectActivePage()
        {
            // This raises SelectedIndexChanged, which writes the same index back into the logic
            // with the flag set.
            listBoxPages.SelectedIndex = Logic.ActiveIndex;
        }

        private void SelectFirstPage()
        {
            if (listBoxPages.Items.Count > 0)
            {
                // Selecting raises SelectedIndexChanged, which already sets ActiveIndex to 0.
                listBoxPages.SelectedIndex = 0;
            }
                        
            // Set again directly so the logic is reset even when the list is empty and no
            // selection event fires.
            Logic.ActiveIndex = 0;
        }

    
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.listBoxPages = new System.Windows.Forms.ListBox();
            this.pageContextMenu = new System.Windows.Forms.ContextMenu();
            this.menuNewPage = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuRenamePage = new System.Windows.Forms.MenuItem();
            this.menuDeletePage = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // listBoxPages
            // 
            this.listBoxPages.ContextMenu = this.pageContextMenu;
            this.listBoxPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxPages.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(0)));
            this.listBoxPages.ItemHeight = 16;
            this.listBoxPages.Name = "listBoxPages";
            this.listBoxPages.Size = new System.Drawing.Size(150, 244);
            this.listBoxPages.TabIndex = 0;
            this.listBoxPages.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBoxPages_MouseDown);
            this.listBoxPages.SelectedIndexChanged += new System.EventHandler(this.listBoxPages_SelectedIndexChanged);
            // 
            // pageContextMenu
            // 
            this.pageContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNewPage,
            this.menuItem2,
            this.menuRenamePage,
            this.menuDeletePage});
            // 
            // menuNewPage
            // 
            this.menuNewPage.Index = 0;
            this.menuNewPage.Text = "&New Page";
            this.menuNewPage.Click += new System.EventHandler(this.menuNewPage_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.Text = "-";
            // 
            // menuRenamePage
            // 
            this.menuRenamePage.Index = 2;
            this.menuRenamePage.Text = "&Rename Page...";
            this.menuRenamePage.Click += new System.EventHandler(this.menuRenamePage_Click);
            // 
            // menuDeletePage
            // 
            this.menuDeletePage.Index = 3;
            this.menuDeletePage.Text = "&Delete Page";
            this.menuDeletePage.Click += new System.EventHandler(this.menuDeletePage_Click);
            // 
            // PageNavigator
            // 
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.listBoxPages});
            this.Name = "PageNavigator";
            this.Size = new System.Drawing.Size(150, 256);
            this.ResumeLayout(false);

        }
        #endregion
        // SELECTION CHANGED
        private void listBoxPages_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // -1 occurs while the list is cleared and is not passed on to the logic.
            if (listBoxPages.SelectedIndex != -1)
            {
                // The flag is raised around the assignment so Logic_PageChanged ignores the event
                // it triggers.
                m_bIssuingChange = true;
                Logic.ActiveIndex = listBoxPages.SelectedIndex;
                m_bIssuingChange = false;
            }
        }

        private void menuNewPage_Click(object sender, System.EventArgs e)
        {
            Logic.AddNewPage();
        }

        private void menuRenamePage_Click(object sender, System.EventArgs e)
        {
            // Renames the active page, which a right click has already made the clicked one.
            string sName = GetNewName(Logic.ActivePage.Name);
            Logic.ActivePage.Name = sName;

        }

        private string GetNewName(string oldname)
        {
            SLED.Dialogs.NameDialog dlg = new NameDialog("Choose New Page Name");
            dlg.Value = oldname;
            dlg.ShowDialog(this);

            // Returns Value as it stands after the dialog closes; it starts as the old name.
            return dlg.Value;
        }

        private void menuDeletePage_Click(object sender, System.EventArgs e)
        {
            // Deletes whichever page is currently active.
            Logic.DeletePage(Logic.ActivePage);

        }

        private void listBoxPages_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                int index = listBoxPages.IndexFromPoint(e.X, e.Y);
                if (index != -1)
                {
                    // Makes the page under the cursor active before the context menu's commands,
                    // which act on ActivePage; a click below the last item gives -1 and changes
                    // nothing.
                    Logic.ActiveIndex = index;
                }
            }
        }

    }
}
