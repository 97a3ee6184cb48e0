using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Controls;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED
{
	/// <summary>
	/// Implements a form that contains a LogicControl and horizontal and
	/// vertical scroll bars. The view allows for the editing of the logic of
	/// an SLEDDoc object.
	/// </summary>
	public class LogicView : System.Windows.Forms.Form, SLEDView
	{
		#region Designer Variables
		
		private GartaRa.Tools.SLED.Controls.LogicControl LogicControl;
		private System.Windows.Forms.HScrollBar hScrollBar;
		private System.Windows.Forms.Panel RightHost;
		private System.Windows.Forms.Panel BottomRightSpacer;
		private System.Windows.Forms.VScrollBar vScrollBar;
		private System.Windows.Forms.MenuItem menuView;
		private System.Windows.Forms.MenuItem menuViewLabels;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuInsert;
		private System.Windows.Forms.MenuItem menuInsertNewPage;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion

		/// <summary>
		/// The main form that hosts this view.
		/// </summary>
		private MainForm m_parent;

		#region Constructors

		/// <summary>
		/// Creates a new instance of the LogicView object that will use the
		/// parameter provided as its parent form.
		/// </summary>
		/// <param name="parent"></param>
		public LogicView(MainForm parent) 
		{
			InitializeComponent();

			MdiParent = parent;
			m_parent = parent;

			// This must run after InitializeComponent, because the bar ranges come from the
			// LogicControl size (2400 by 2000) set there.
			InitializeScrollbars();
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Performs initialization of scroll bar settings.
		/// </summary>
		protected void InitializeScrollbars() 
		{
			hScrollBar.Minimum	= 0;
			hScrollBar.Maximum	= LogicControl.Width;

			vScrollBar.Minimum	= 0;
			vScrollBar.Maximum	= LogicControl.Height;
			
			SetScrollBarIncrements();
		}

		/// <summary>
		/// Scrolls the contents of the LogicControl by the amounts
		/// specified.  
		/// </summary>
		/// <param name="deltaX"></param>
		/// <param name="deltaY"></param>
		public void ScrollBy(int deltaX, int deltaY) 
		{
			// The deltas are subtracted, so a positive delta moves the content right or down. For
			// example, a value of 100 with deltaX 30 becomes 70.
			int nNewX = hScrollBar.Value - deltaX;
			int nNewY = vScrollBar.Value - deltaY;

			// ScrollBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so each
			// axis is clamped first.
			if (nNewX < hScrollBar.Minimum)
			{
				nNewX = hScrollBar.Minimum;
			}

			if (nNewX > hScrollBar.Maximum)
			{
				nNewX = hScrollBar.Maximum;
			}

			if (nNewY < vScrollBar.Minimum)
			{
				nNewY = vScrollBar.Minimum;
			}

			if (nNewY > vScrollBar.Maximum)
			{
				nNewY = vScrollBar.Maximum;
			}

			hScrollBar.Value	= nNewX;
			vScrollBar.Value	= nNewY;

			ProcessScrollPositionChange();
		}

		/// <summary>
		/// Sets the large increment to the client size and the small increment
		/// to a tenth of it.
		/// </summary>
		protected void SetScrollBarIncrements() 
		{
			// At the designer client size of 632 by 453, this gives LargeChange 632 and
			// SmallChange 63 horizontally. It is rerun on SizeChanged.
			hScrollBar.LargeChange	= ( ClientSize.Width );
			vScrollBar.LargeChange	= ( ClientSize.Height );
			hScrollBar.SmallChange	= ClientSize.Width / 10;
			vScrollBar.SmallChange	= ClientSize.Height / 10;
		}

		/// <summary>
		/// Responds to a change in the scroll bar postioning.  Currently this means
		/// moving the contents of the LogicControl to be the correct location.
		/// </summary>
		protected void ProcessScrollPositionChange() 
		{
			// Scrolling works by sliding the oversized LogicControl under the form, so a bar value
			// of 300 puts its left edge at -300. The position is also stored on the page, so
			// returning to that page later restores the same view.
			LogicControl.Left	= -hScrollBar.Value;
			LogicControl.Top	= -vScrollBar.Value;
			LogicControl.EditPage.ScrollPositionX = hScrollBar.Value;
			LogicControl.EditPage.ScrollPositionY = vScrollBar.Value;
		}

		/// <summary>
		/// Represents the currently loaded document.  In this case it is
		/// the document that the logic will become a part of.
		/// </summary>
		private SLEDDoc m_Document = null;
		public SLEDDoc Document 
		{
			set 
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				if (m_Document != null)
				{
					throw new InvalidOperationException("Document property can only be assigned once");
				}

				m_Document = value;

				LogicControl.EditPage = m_Document.Logic.ActivePage;

				// The handler is attached only here, and the setter refuses a second document, so
				// the view follows exactly one Logic object.
				m_Document.Logic.ActivePageChanged	+=new EventHandler(Logic_PageChanged);
			}

			get 
			{
				return m_Document;
			}
		}
		/// <summary>
		/// Allows the user to select a BasicNode and have it come into view
		/// </summary>
		/// <param name="kNode"></param>
		public void SelectNode(BasicNode kNode) 
		{
			// EditPage must be the active page before the scroll positions below are written to
			// it. Assigning it rebuilds the controls, so it comes before the selection.
			LogicControl.EditPage	= Document.Logic.ActivePage;
			// Select the correct Node
			NodeControl	c			= LogicControl.ControlManager.GetControlForNode(kNode);
			LogicControl.SelectSingleControl(c);

			// Center the selected node
			if (kNode.MaxX > ClientSize.Width / 2)
			{
				hScrollBar.Value = Math.Max( hScrollBar.Minimum, Math.Min( hScrollBar.Maximum, kNode.MidX - ClientSize.Width / 2 ) );
				LogicControl.EditPage.ScrollPositionX = hScrollBar.Value;
			}
			else
			{
				hScrollBar.Value = 0;
				LogicControl.EditPage.ScrollPositionX = hScrollBar.Value;
			}
			if (kNode.MaxY > ClientSize.Height / 2)
			{
				vScrollBar.Value = Math.Max( vScrollBar.Minimum, Math.Min( vScrollBar.Maximum, kNode.MidY - ClientSize.Height / 2 ) );
				LogicControl.EditPage.ScrollPositionY = vScrollBar.Value;
			}
			else
			{
				vScrollBar.Value = 0;
				LogicControl.EditPage.ScrollPositionY = vScrollBar.Value;
			}

			ProcessScrollPositionChange();
		}

		/// <summary>
		/// A property that tells the view if it's ok to allow it to
		/// be closed without any additional work.
		/// </summary>
		private bool	m_bAllowClose	= false;
		public bool AllowClose 
		{
			set 
			{
				m_bAllowClose = value;
			}

			get 
			{
				return m_bAllowClose;
			}
		}

		/// <summary>
		/// Make sure to dispose of all controls.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Processes the form closing event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
		}

		#endregion

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuInsert = new System.Windows.Forms.MenuItem();
			this.menuInsertNewPage = new System.Windows.Forms.MenuItem();
			this.menuView = new System.Windows.Forms.MenuItem();
			this.menuViewLabels = new System.Windows.Forms.MenuItem();
			this.LogicControl = new GartaRa.Tools.SLED.Controls.LogicControl();
			this.hScrollBar = new System.Windows.Forms.HScrollBar();
			this.RightHost = new System.Windows.Forms.Panel();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.BottomRightSpacer = new System.Windows.Forms.Panel();
			this.RightHost.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuInsert,
																					  this.menuView});
			// 
			// menuInsert
			// 
			this.menuInsert.Index = 0;
			this.menuInsert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuInsertNewPage});
			this.menuInsert.MergeOrder = 10;
			this.menuInsert.Text = "&Insert";
			// 
			// menuInsertNewPage
			// 
			this.menuInsertNewPage.Index = 0;
			this.menuInsertNewPage.Text = "&New Page";
			this.menuInsertNewPage.Click += new System.EventHandler(this.menuInsertNewPage_Click);
			// 
			// menuView
			// 
			this.menuView.Index = 1;
			this.menuView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.menuViewLabels});
			this.menuView.MergeOrder = 10;
			this.menuView.Text = "&View";
			this.menuView.Popup += new System.EventHandler(this.menuView_Popup);
			// 
			// menuViewLabels
			// 
			this.menuViewLabels.Index = 0;
			this.menuViewLabels.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
			this.menuViewLabels.Text = "&Labels";
			this.menuViewLabels.Click += new System.EventHandler(this.menuViewLabels_Click);
			// 
			// LogicControl
			// 
			this.LogicControl.AutoSize = false;
			this.LogicControl.BackColor = System.Drawing.SystemColors.Window;
			this.LogicControl.EditPage = null;
			this.LogicControl.Labels = false;
			this.LogicControl.Name = "LogicControl";
			this.LogicControl.Size = new System.Drawing.Size(2400, 2000);
			this.LogicControl.TabIndex = 4;
			// 
			// hScrollBar
			// 
			this.hScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.hScrollBar.Location = new System.Drawing.Point(0, 437);
			this.hScrollBar.Name = "hScrollBar";
			this.hScrollBar.Size = new System.Drawing.Size(616, 16);
			this.hScrollBar.TabIndex = 7;
			this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
			// 
			// RightHost
			// 
			this.RightHost.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.vScrollBar,
																					 this.BottomRightSpacer});
			this.RightHost.Dock = System.Windows.Forms.DockStyle.Right;
			this.RightHost.Location = new System.Drawing.Point(616, 0);
			this.RightHost.Name = "RightHost";
			this.RightHost.Size = new System.Drawing.Size(16, 453);
			this.RightHost.TabIndex = 8;
			// 
			// vScrollBar
			// 
			this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(16, 437);
			this.vScrollBar.TabIndex = 7;
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			// 
			// BottomRightSpacer
			// 
			this.BottomRightSpacer.BackColor = System.Drawing.SystemColors.ScrollBar;
			this.BottomRightSpacer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.BottomRightSpacer.Location = new System.Drawing.Point(0, 437);
			this.BottomRightSpacer.Name = "BottomRightSpacer";
			this.BottomRightSpacer.Size = new System.Drawing.Size(16, 16);
			this.BottomRightSpacer.TabIndex = 0;
			// 
			// LogicView
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(632, 453);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.hScrollBar,
																		  this.RightHost,
																		  this.LogicControl});
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(640, 480);
			this.Name = "LogicView";
			this.Text = "Logic Editor";
			this.SizeChanged += new System.EventHandler(this.LogicView_SizeChanged);
			this.RightHost.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void menuInsertNewPage_Click(object sender, System.EventArgs e)
		{
			// Create a new page
			Document.Logic.AddNewPage();
		}

		private void menuToolsVariables_Click(object sender, System.EventArgs e)
		{
			MainForm.theForm.VariablesDlg.ShowDialog( this );
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			MainForm.theForm.GoalsDlg.ShowDialog( this );
		}

		/// <summary>
		/// Called when a new logic page becomes the active one in the Logic object.
		/// The LogicControl then edits that page at its stored scroll position.
		/// </summary>
		private void Logic_PageChanged(object sender, System.EventArgs e)
		{
			LogicControl.EditPage	= Document.Logic.ActivePage;
			// Setting Value in code does not raise the Scroll event, so
			// ProcessScrollPositionChange is called explicitly below to move the control.
			hScrollBar.Value		= LogicControl.EditPage.ScrollPositionX;
			vScrollBar.Value		= LogicControl.EditPage.ScrollPositionY;

			ProcessScrollPositionChange();
		}

		private void LogicView_SizeChanged(object sender, System.EventArgs e)
		{
			SetScrollBarIncrements();
		}

		private void vScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			ProcessScrollPositionChange();
		}

		private void hScrollBar_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			ProcessScrollPositionChange();
		}

		private void menuViewLabels_Click(object sender, System.EventArgs e)
		{
			// Invalidate forces a repaint so the label change shows at once.
			LogicControl.Labels = ! LogicControl.Labels;

			LogicControl.Invalidate();
		}

		private void menuView_Popup(object sender, System.EventArgs e)
		{
			// The check mark is refreshed each time the menu opens, so it always matches the
			// control's state.
			menuViewLabels.Checked = LogicControl.Labels;
		}
	}
}
