using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using GartaRa.Tools.SLED;
using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Common.Utils;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED.Controls
{
    public partial class LogicControl : System.Windows.Forms.UserControl
    {
        private ContextMenu contextMenuAddNode;
        private MenuItem menuANCancel;
        private MenuItem menuItem3;
        private MenuItem menuANBlockingConditional;
        private MenuItem menuANBranch;
        private MenuItem menuANActionSet;
        private System.ComponentModel.Container components = null;

		private SLEDPage m_Page;

        // This is the control manager, we delegate discreet bits of control management to this class
        private ControlManager m_ControlManager = null;

        private bool m_bAutoSize;
        private bool m_bLabels = false;

        private BasicControl m_HoverControl = null; // this is the control we're currently hovering over, it may be null!
        private BasicControlCollection m_SelectedControls = new BasicControlCollection(); // these are the controls that are currently selected
        private MenuItem menuANTimeDelay;
        
        private enum MouseMoveMode {
            None,                   // no mouse buttons are down, just moving around, ready for input
            MoveSelected,           // selected controls are being moved
            RectSelect,             // rectangle selection has begun
            ConnectNodes,           // user is performing a connection between two nodes
            Scroll                  // middle mouse button, scroll the view
        }

        private MouseMoveMode m_MoveMode = MouseMoveMode.None; // by default, the mouse state is in its "ready" state
        private Point m_LastMousePos = Point.Empty; // we keep track of the last mouse position, so we know which direction to move selected items, also needed for drawing
        private Point m_MouseDownPos; // used in scroll operations and for rectangle selection
        private BasicControl m_DragFromControl = null; // where did we "grab" from when dragging the mouse with a button down?
        private Rectangle m_RectSelection = new Rectangle(); // this is the rectangle used for rectangle selection
        private BasicControl m_UnselectionCandidate = null; // this is a control that is up for deselection on MouseUp, but not yet, on MouseDown, only if it's already selected

        private System.Windows.Forms.ContextMenu contextMenuCreateNode;
        private System.Windows.Forms.MenuItem menuItemNewBlockingConditional;
        private System.Windows.Forms.MenuItem menuNewBranch;
        private System.Windows.Forms.MenuItem menuNewActionSet;
        private System.Windows.Forms.MenuItem menuNewTimeDelay;
        private System.Windows.Forms.ContextMenu contextMenuInsertOnLine;
        private System.Windows.Forms.MenuItem menuInsertBlockingConditional;
        private System.Windows.Forms.MenuItem menuInsertBranch;
        private System.Windows.Forms.MenuItem menuInsertActionSet;
        private System.Windows.Forms.MenuItem menuInsertTimeDelay;
        private System.Windows.Forms.MenuItem menuSelectChain;
        private System.Windows.Forms.MenuItem menuNewGate;
        private System.Windows.Forms.MenuItem menuInsertGate;
        private System.Windows.Forms.MenuItem menuANGate;
        private System.Windows.Forms.MenuItem menuNewSequenceStart;
        private System.Windows.Forms.MenuItem menuNewSequenceEnd;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuInsertSequenceStart;
        private System.Windows.Forms.MenuItem menuInsertSequenceEnd;
        private System.Windows.Forms.MenuItem menuANSequenceStart;
        private System.Windows.Forms.MenuItem menuANSequenceEnd;

        public LogicControl()
        {
            InitializeComponent();
            // Double buffering and painting only in WM_PAINT keep the graph from flickering while
            // it is dragged.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            m_ControlManager = new ControlManager();
            m_ControlManager.LogicControl = this;
        }

        #region Public data members and properties - major functionality and settings

        // Edit Document accessed by LogicView when files are loaded.
		public SLEDPage EditPage
		{
			get { return m_Page; }
			set 
			{
				// Assigning a page, even the same one, rebuilds every control and drops the
				// selection.
				m_Page = value;
                RefreshView();
			}
		}

        public ControlManager ControlManager
        {
            get { return m_ControlManager; }
        }

        public bool AutoSize // might be useful when embedding this panel at the moment, can replace with AutoScroll in future
        {
            get { return m_bAutoSize; }
            set { m_bAutoSize = value; }
        }

        public void RefreshView()
        {
            SuspendLayout(); // doesnt seem to be necessary, but can't hurt
            DestroyAllControls();
            CreateControls();
            Invalidate(); // force a redraw
            ResumeLayout(true); // resume layout
        }


        /// <summary>
        /// Performs all control creation - both nodes and lines
        /// </summary>
        private void CreateControls()
        {
			if (EditPage == null)
			{
				return;
			}
            foreach (BasicNode node in EditPage.Nodes)
            {
                ControlManager.CreateControl(node);
                ControlManager.CreateConnectorControls(node);
            }
        }

        private NodeControl AddControl(BasicNode theDataNode)
        {
            NodeControl theControl = ControlManager.CreateControl(theDataNode);

            return theControl;
        }

        /// <summary>
        /// Creates a data node via user input (menu selection) and connects that node using
        /// the current state in the control manager.
        /// </summary>
        /// <param name="nodeType">the type to create</param>
        /// <returns></returns>
        protected NodeControl AddNewDataNodeViaDrag(Type nodeType)
        {
            // This is reached from contextMenuAddNode, which opens after a connector drag ends
            // over empty space. The new node's input is placed at the last mouse position seen by
            // OnMouseMove.
            if (m_DragFromControl == null) throw new InvalidOperationException("Cannot create a control via drag if we're not dragging from a control");
            if (!(m_DragFromControl is ConnectorControl)) throw new InvalidOperationException("Drag-create is only currently supported when dragging from a ConnectorControl");

            BasicNode newBasicNode = MainForm.ActiveSLEDDoc.Logic.CreateBasicNode(nodeType);
            EditPage.Nodes.Add(newBasicNode);
            NodeControl newNodeControl = CreateControlWithInputAt(newBasicNode, m_LastMousePos);

            // create the connection
            CreateConnection((ConnectorControl)m_DragFromControl, newNodeControl);
            Invalidate();

            return newNodeControl;
        }

        /// <summary>
        /// Insert depending on what is selected
        /// If node control is selected, inserts before node
        /// If line control is selected, inserts on line
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        protected NodeControl InsertDataNode(Type nodeType)
        {
            // Right mouse up always leaves exactly one control selected before the insert menu
            // opens. A selected control that is neither a line nor a node creates nothing and
            // returns null.
            if (m_SelectedControls.Count != 1) throw new InvalidOperationException("Must have a single control selected for insert operations");
            if (m_SelectedControls[0] is LineControl) return InsertDataNodeOnLine(nodeType);
            if (m_SelectedControls[0] is NodeControl) return InsertDataNodeBeforeNode(nodeType);
            return null;
        }

        protected NodeControl InsertDataNodeBeforeNode(Type nodeType)
        {
            // assertion
            if (m_SelectedControls.Count != 1 || !(m_SelectedControls[0] is NodeControl)) throw new InvalidOperationException("Must have a single NodeControl selected when InsertDataNodeBeforeNode is called");

            // get selected control, cast to node control
            NodeControl oldSelectedNodeControl = (NodeControl)m_SelectedControls[0];

            // create new node and frame
            BasicNode newBasicNode = MainForm.ActiveSLEDDoc.Logic.CreateBasicNode(nodeType);
            EditPage.Nodes.Add(newBasicNode);

            Point newNodeLoc = new Point(oldSelectedNodeControl.DataNode.Input.X, oldSelectedNodeControl.DataNode.Input.Y);
            NodeControl newNodeControl = CreateControlWithInputAt(newBasicNode, newNodeLoc);

            // connect every parent of the old node to the new node
            foreach (OutputJoint joint in oldSelectedNodeControl.DataNode.Input)
            {
                CreateConnection(joint, newBasicNode.Input);
            }

            // The new node always continues through its first output.
            CreateConnection((OutputJoint)newBasicNode.Outputs[0], oldSelectedNodeControl.DataNode.Input);
            DeselectAll();
            // This selects the old node and everything downstream of it, but not the new node. The
            // shift then opens a gap for the new node. With a width of 100 and a grid size of 10,
            // the chain moves 110 to the right.
            SelectChildControlsOf(newNodeControl);
            MoveSelectedControls(newNodeControl.DataNode.Width + Settings.GridSize, 0);

            // with new nodes I was leaving a line from the newly added node to the old node, this will remove it
            BasicControlCollection lineControls = new BasicControlCollection();
            foreach (BasicControl theControl in ControlManager.Controls)
            {
                if (theControl is LineControl && ((LineControl)theControl).FromJoint.Owner != newNodeControl.DataNode && ((LineControl)theControl).ToJoint.Owner == oldSelectedNodeControl.DataNode)
                {
                    lineControls.Add(theControl);
                }
            }

            foreach (LineControl lineControl in lineControls)
            {
                DeleteControl(lineControl);
            }

            Invalidate();

            return newNodeControl;
        }
        
        protected NodeControl InsertDataNodeOnLine(Type nodeType)
        {
            // assertion
            if (m_SelectedControls.Count != 1 || !(m_SelectedControls[0] is LineControl)) throw new InvalidOperationException("Must have a single line control selected when InsertDataNodeOnLine is called");
            
            // get selected control, cast to line control
            LineControl selectedLineControl = (LineControl)m_SelectedControls[0];

            // create new node and frame
            BasicNode newBasicNode = MainForm.ActiveSLEDDoc.Logic.CreateBasicNode(nodeType);
            EditPage.Nodes.Add(newBasicNode);
            
            // The new node's input goes where the line ended. The line is split into from->new and
            // new->to, and downstream nodes are shifted right to make room.
            Point newNodeLoc = new Point(selectedLineControl.ToJoint.X, selectedLineControl.ToJoint.Y);
            NodeControl newNodeControl = CreateControlWithInputAt(newBasicNode, newNodeLoc);
            
            // wire from-control to new node
            CreateConnection(selectedLineControl.FromJoint, newBasicNode.Input);

            CreateConnection((OutputJoint)newBasicNode.Outputs[0], selectedLineControl.ToJoint);
            DeselectAll();
            SelectChildControlsOf(newNodeControl);
            MoveSelectedControls(newNodeControl.DataNode.Width + Settings.GridSize, 0);
            
            // get rid of it
            DeleteControl(selectedLineControl);
            
            Invalidate();
            
            return newNodeControl;
        }

        public NodeControl CreateControlWithInputAt(BasicNode theNode, Point loc)
        {
            NodeControl newNodeControl = ControlManager.CreateControl(theNode);

            // offset
            int offsetX = newNodeControl.DataNode.Input.X - newNodeControl.DataNode.X;
            int offsetY = newNodeControl.DataNode.Input.Y - newNodeControl.DataNode.Y;

            // this is mouse relative, so calculate the new X and new Y from that location
            newNodeControl.X = loc.X - offsetX;
            newNodeControl.Y = loc.Y - offsetY;

            // RefreshXY is the path that snaps to the grid. X and Y set above are not final until
            // it runs.
            newNodeControl.RefreshXY();

            return newNodeControl;
        }

        /// <summary>
        /// Base code for creating a data node and managing its associated controls
        /// </summary>
        /// <param name="nodeType"></param>
        /// <param name="loc"></param>
        /// <returns></returns>
        protected NodeControl CreateDataNodeAt(Type nodeType, Point loc)
        {
            BasicNode newBasicNode = MainForm.ActiveSLEDDoc.Logic.CreateBasicNode(nodeType);
            EditPage.Nodes.Add(newBasicNode);

            NodeControl newNodeControl = CreateControlWithInputAt(newBasicNode, loc);
            Invalidate();
            return newNodeControl;
        }
        #endregion

        #region Designer Created Methods
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.contextMenuAddNode = new System.Windows.Forms.ContextMenu();
            this.menuANCancel = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuANBlockingConditional = new System.Windows.Forms.MenuItem();
            this.menuANBranch = new System.Windows.Forms.MenuItem();
            this.menuANActionSet = new System.Windows.Forms.MenuItem();
            this.menuANTimeDelay = new System.Windows.Forms.MenuItem();
            this.menuANGate = new System.Windows.Forms.MenuItem();
            this.contextMenuCreateNode = new System.Windows.Forms.ContextMenu();
            this.menuItemNewBlockingConditional = new System.Windows.Forms.MenuItem();
            this.menuNewBranch = new System.Windows.Forms.MenuItem();
            this.menuNewActionSet = new System.Windows.Forms.MenuItem();
            this.menuNewTimeDelay = new System.Windows.Forms.MenuItem();
            this.menuNewGate = new System.Windows.Forms.MenuItem();
            this.contextMenuInsertOnLine = new System.Windows.Forms.ContextMenu();
            this.menuInsertBlockingConditional = new System.Windows.Forms.MenuItem();
            this.menuInsertBranch = new System.Windows.Forms.MenuItem();
            this.menuInsertActionSet = new System.Windows.Forms.MenuItem();
            this.menuInsertTimeDelay = new System.Windows.Forms.MenuItem();
            this.menuInsertGate = new System.Windows.Forms.MenuItem();
            this.menuSelectChain = new System.Windows.Forms.MenuItem();
            this.menuNewSequenceStart = new System.Windows.Forms.MenuItem();
            this.menuNewSequenceEnd = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuInsertSequenceStart = new System.Windows.Forms.MenuItem();
            this.menuInsertSequenceEnd = new System.Windows.Forms.MenuItem();
            this.menuANSequenceStart = new System.Windows.Forms.MenuItem();
            this.menuANSequenceEnd = new System.Windows.Forms.MenuItem();
            // 
            // contextMenuAddNode
            // 
            this.contextMenuAddNode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuANCancel,
            this.menuItem3,
            this.menuANBlockingConditional,
            this.menuANBranch,
            this.menuANActionSet,
            this.menuANTimeDelay,
            this.menuANGate,
            this.menuANSequenceStart,
            this.menuANSequenceEnd});
            // 
            // menuANCancel
            // 
            this.menuANCancel.Index = 0;
            this.menuANCancel.Text = "Cancel";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            this.menuItem3.Text = "-";
            // 
            // menuANBlockingConditional
            // 
            this.menuANBlockingConditional.Index = 2;
            this.menuANBlockingConditional.Text = "&Blocking Conditional";
            this.menuANBlockingConditional.Click += new System.EventHandler(this.menuANBlockingConditional_Click);
            // 
            // menuANBranch
            // 
            this.menuANBranch.Index = 3;
            this.menuANBranch.Text = "B&ranch";
            this.menuANBranch.Click += new System.EventHandler(this.menuANBranch_Click);
            // 
            // menuANActionSet
            // 
            this.menuANActionSet.Index = 4;
            this.menuANActionSet.Text = "&Action Set";
            this.menuANActionSet.Click += new System.EventHandler(this.menuANActionSet_Click);
            // 
            // menuANTimeDelay
            // 
            this.menuANTimeDelay.Index = 5;
            this.menuANTimeDelay.Text = "&Time Delay";
            this.menuANTimeDelay.Click += new System.EventHandler(this.menuANTimeDelay_Click);
            // 
            // menuANGate
            // 
            this.menuANGate.Index = 6;
            this.menuANGate.Text = "&Gate";
            this.menuANGate.Click += new System.EventHandler(this.menuANGate_Click);
            // 
            // contextMenuCreateNode
            // 
            this.contextMenuCreateNode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemNewBlockingConditional,
            this.menuNewBranch,
            this.menuNewActionSet,
            this.menuNewTimeDelay,
            this.menuNewGate,
            this.menuNewSequenceStart,
            this.menuNewSequenceEnd});
            // 
            // menuItemNewBlockingConditional
            // 
            this.menuItemNewBlockingConditional.Index = 0;
            this.menuItemNewBlockingConditional.Text = "New &Blocking Conditional";
            this.menuItemNewBlockingConditional.Click += new System.EventHandler(this.menuItemNewBlockingConditional_Click);
            // 
            // menuNewBranch
            // 
            this.menuNewBranch.Index = 1;
            this.menuNewBranch.Text = "New B&ranch";
            this.menuNewBranch.Click += new System.EventHandler(this.menuNewBranch_Click);
            // 
            // menuNewActionSet
            // 
            this.menuNewActionSet.Index = 2;
            this.menuNewActionSet.Text = "New &Action Set";
            this.menuNewActionSet.Click += new System.EventHandler(this.menuNewActionSet_Click);
            // 
            // menuNewTimeDelay
            // 
            this.menuNewTimeDelay.Index = 3;
            this.menuNewTimeDelay.Text = "New &Time Delay";
            this.menuNewTimeDelay.Click += new System.EventHandler(this.menuNewTimeDelay_Click);
            // 
            // menuNewGate
            // 
            this.menuNewGate.Index = 4;
            this.menuNewGate.Text = "New &Gate";
            this.menuNewGate.Click += new System.EventHandler(this.menuNewGate_Click);
            // 
            // contextMenuInsertOnLine
            // 
            this.contextMenuInsertOnLine.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuSelectChain,
            this.menuItem2,
            this.menuInsertBlockingConditional,
            this.menuInsertBranch,
            this.menuInsertActionSet,
            this.menuInsertTimeDelay,
            this.menuInsertGate,
            this.menuInsertSequenceStart,
            this.menuInsertSequenceEnd});
            // 
            // menuInsertBlockingConditional
            // 
            this.menuInsertBlockingConditional.Index = 2;
            this.menuInsertBlockingConditional.Text = "Insert &Blocking Conditional";
            this.menuInsertBlockingConditional.Click += new System.EventHandler(this.menuInsertBlockingConditional_Click);
            // 
            // menuInsertBranch
            // 
            this.menuInsertBranch.Index = 3;
            this.menuInsertBranch.Text = "Insert B&ranch";
            this.menuInsertBranch.Click += new System.EventHandler(this.menuInsertBranch_Click);
            // 
            // menuInsertActionSet
            // 
            this.menuInsertActionSet.Index = 4;
            this.menuInsertActionSet.Text = "Insert &Action Set";
            this.menuInsertActionSet.Click += new System.EventHandler(this.menuInsertActionSet_Click);
            // 
            // menuInsertTimeDelay
            // 
            this.menuInsertTimeDelay.Index = 5;
            this.menuInsertTimeDelay.Text = "Insert &Time Delay";
            this.menuInsertTimeDelay.Click += new System.EventHandler(this.menuInsertTimeDelay_Click);
            // 
            // menuInsertGate
            // 
            this.menuInsertGate.Index = 6;
            this.menuInsertGate.Text = "Insert &Gate";
            this.menuInsertGate.Click += new System.EventHandler(this.menuInsertGate_Click);
            // 
            // menuSelectChain
            // 
            this.menuSelectChain.Index = 0;
            this.menuSelectChain.Text = "&Select Chain";
            this.menuSelectChain.Click += new System.EventHandler(this.menuSelectChain_Click);
            // 
            // menuNewSequenceStart
            // 
            this.menuNewSequenceStart.Index = 5;
            this.menuNewSequenceStart.Text = "New Sequence &Start";
            this.menuNewSequenceStart.Click += new System.EventHandler(this.menuNewSequenceStart_Click);
            // 
            // menuNewSequenceEnd
            // 
            this.menuNewSequenceEnd.Index = 6;
            this.menuNewSequenceEnd.Text = "New Sequence &End";
            this.menuNewSequenceEnd.Click += new System.EventHandler(this.menuNewSequenceEnd_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 1;
            this.menuItem2.Text = "-";
            // 
            // menuInsertSequenceStart
            // 
            this.menuInsertSequenceStart.Index = 7;
            this.menuInsertSequenceStart.Text = "Insert Sequence &Start";
            this.menuInsertSequenceStart.Click += new System.EventHandler(this.menuInsertSequenceStart_Click);
            // 
            // menuInsertSequenceEnd
            // 
            this.menuInsertSequenceEnd.Index = 8;
            this.menuInsertSequenceEnd.Text = "Insert Sequence &End";
            this.menuInsertSequenceEnd.Click += new System.EventHandler(this.menuInsertSequenceEnd_Click);
            // 
            // menuANSequenceStart
            // 
            this.menuANSequenceStart.Index = 7;
            this.menuANSequenceStart.Text = "Sequence &Start";
            this.menuANSequenceStart.Click += new System.EventHandler(this.menuANSequenceStart_Click);
            // 
            // menuANSequenceEnd
            // 
            this.menuANSequenceEnd.Index = 8;
            this.menuANSequenceEnd.Text = "Sequence &End";
            this.menuANSequenceEnd.Click += new System.EventHandler(this.menuANSequenceEnd_Click);
            // 
            // LogicControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Name = "LogicControl";
            this.Size = new System.Drawing.Size(150, 17);

        }
        #endregion

        #region Label Styles
        public bool Labels
        {
            get { return m_bLabels; }
            set { m_bLabels = value; }
        }

        private void DrawLabels(PaintEventArgs e)
        {
            Font font = new Font("Verdana", 10, FontStyle.Bold);
            Brush fontBrush = new SolidBrush(Color.DarkGray);
            Graphics gdi = e.Graphics;

            foreach (BasicControl theControl in ControlManager.Controls)
            {
            	if (theControl is NodeControl)
                {
                    NodeControl theNodeControl = (NodeControl)theControl;
                    if (theNodeControl.DataNode is ActionSetNode || theNodeControl.DataNode is BaseConditionalNode)
                    {
                        // Only action sets and conditionals get a label, drawn one font height
                        // above the node.
                        gdi.DrawString(theNodeControl.DataNode.Name, font, fontBrush, theNodeControl.DataNode.X, theNodeControl.DataNode.Y - font.Height);
                    }
                }
            }

            font.Dispose();
			fontBrush.Dispose();
        }
        #endregion

        #region Drawing and General Control Logic

        /// <summary>
        /// Paints every control held by the control manager, then the labels,
        /// the connection being dragged and the selection rectangle on top.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint (e);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            foreach (BasicControl theControl in ControlManager.Controls)
            {
                theControl.OnPaint(e);
            }

            if (Labels)
            {
                DrawLabels(e);
            }

            // draw a line from the drag point to the current mouse point if we're connecting nodes
            if (m_MoveMode == MouseMoveMode.ConnectNodes && m_DragFromControl is ConnectorControl)
            {
                ConnectorControl theConnectorControl = (ConnectorControl)m_DragFromControl;
                Graphics gdi = e.Graphics;
                Pen linePen = new Pen(Color.Black);
                gdi.DrawLine(linePen, theConnectorControl.Joint.X, theConnectorControl.Joint.Y, m_LastMousePos.X, m_LastMousePos.Y);

                if (m_HoverControl != null && m_HoverControl is NodeControl)
                {
                    NodeControl hoverNodeControl = (NodeControl)m_HoverControl;
                    // if the hover control is a node control, draw an indicator
                    Pen connectPen = new Pen(Color.Red);
                    gdi.DrawLine(connectPen, theConnectorControl.Joint.X, theConnectorControl.Joint.Y, hoverNodeControl.DataNode.Input.X, hoverNodeControl.DataNode.Input.Y);
                }
            }

            // draw a sizing rectangle, this should be the last layer drawn on top of everything
            if (m_MoveMode == MouseMoveMode.RectSelect)
            {
                // calculate corners
                m_RectSelection.X = Math.Min(m_LastMousePos.X, m_MouseDownPos.X);
                m_RectSelection.Width = Math.Max(m_LastMousePos.X, m_MouseDownPos.X) - m_RectSelection.X;
                m_RectSelection.Y = Math.Min(m_LastMousePos.Y, m_MouseDownPos.Y);
                m_RectSelection.Height = Math.Max(m_LastMousePos.Y, m_MouseDownPos.Y) - m_RectSelection.Y;

                Graphics gdi = e.Graphics;
                // An alpha of 100 out of 255 keeps the nodes under the selection visible.
                Brush selectBrush = new SolidBrush(Color.FromArgb(100, 192, 192, 255));
                Pen selectPen = new Pen(Color.Black);

                gdi.FillRectangle(selectBrush, m_RectSelection);
                gdi.DrawRectangle(selectPen, m_RectSelection);
            }
        }
        #endregion

        #region Mouse Handling

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            switch(m_MoveMode) {
                case MouseMoveMode.None:
                    MouseMoveNone(e);
                    break;
                case MouseMoveMode.MoveSelected:
                    MouseMoveSelected(e);
                    break;
                case MouseMoveMode.RectSelect:
                    MouseMoveRectSelect(e);
                    break;
                case MouseMoveMode.ConnectNodes:
                    MouseMoveConnectNodes(e);
                    break;
                case MouseMoveMode.Scroll:
                    MouseMoveScroll(e);
                    break;
            }

            // The handlers above run before this update, so m_LastMousePos still holds the
            // previous point and they can work out the delta from it.
            m_LastMousePos.X = e.X;
            m_LastMousePos.Y = e.Y;
        }

        private void MouseMoveNone(MouseEventArgs e)
        {
            // this is the default case
            // here we should only be performing non-editing logic such as hovering
            // choosing a hover control for example
            
            if (PerformHoveringLogic(e))
            {
                Invalidate(); // force a redraw
            }
        }

        private void MoveSelectedControls(int deltaX, int deltaY)
        {
            foreach (BasicControl theControl in m_SelectedControls)
            {
                theControl.OnMove(deltaX, deltaY);
            }
        }

        // here we should be manipulating the locations of the selected node controls and line controls too
        private void MouseMoveSelected(MouseEventArgs e)
        {
            // The delta is taken from the previous event, so every move adds a small step. A move
            // from (10,10) to (13,8) shifts the selection by (3,-2).
            MoveSelectedControls(e.X - m_LastMousePos.X, e.Y - m_LastMousePos.Y);

            // if the control is up for removal from the selected controls list, clear it as we're dragging!
            m_UnselectionCandidate = null;
            
            Invalidate();
        }

        private void MouseMoveRectSelect(MouseEventArgs e)
        {
            Invalidate(); // another mouse move message has come, trigger a redraw
        }

        private void MouseMoveConnectNodes(MouseEventArgs e)
        {
            PerformHoveringLogic(e);

            Invalidate();
        }

        private void MouseMoveScroll(MouseEventArgs e)
        {
            // The offset is measured from where the middle button went down, not from the previous
            // event.
            int offsetX = e.X - m_MouseDownPos.X;
            int offsetY = e.Y - m_MouseDownPos.Y;

            if (MainForm.ActiveSLEDView != null && MainForm.ActiveSLEDView is LogicView)
            {
                ((LogicView)MainForm.ActiveSLEDView).ScrollBy(offsetX, offsetY);
            }
            
            Invalidate();
        }

        private bool PerformHoveringLogic(MouseEventArgs e)
        {
            bool bNonNullHoverControl = false;
            Point mousePoint = new Point(e.X, e.Y);
            // Only one control has Hovering set at a time. Where several overlap, the last hit in
            // enumeration order wins. The return value tells MouseMoveNone whether a repaint is
            // needed.
            BasicControl oldHoverControl = m_HoverControl; // save the old value before we overwrite it in iteration
            foreach (BasicControl theControl in ControlManager.Controls)
            {
                theControl.GetPointProximity(mousePoint);
                // A proximity above zero counts as a hit.
                if (theControl.GetPointProximity(mousePoint) > 0)
                {
                    bNonNullHoverControl = true;
                    if (m_HoverControl != theControl)
                    {
                        if (m_HoverControl != null)
                        {
                            m_HoverControl.Hovering = false;
                        }

                        m_HoverControl = theControl;
                        m_HoverControl.Hovering = true;
                    }
                }
            }

            // yep, we've been hovering out there in space like Elvis
            if (!bNonNullHoverControl && m_HoverControl != null)
            {
                m_HoverControl.Hovering = false;
                m_HoverControl = null;
            }

            return oldHoverControl != m_HoverControl;
        }

		protected override void OnDoubleClick(EventArgs e)
		{
 			base.OnDoubleClick (e);

			// call the hover control's on activate method to start editing, if it has one!
			if (m_HoverControl != null)
			{
				m_HoverControl.OnActivate();
			}
		}
        
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Under Mono a click does not take the keyboard back from a palette, so Delete and
			// the clipboard keys would not reach OnKeyDown.
			Focus();
			
			if (e.Button == MouseButtons.Left)
			{
				HandleLeftMouseButtonDown(e);
			}
			else if (e.Button == MouseButtons.Right)
			{
				HandleRightMouseButtonDown(e);
			}
            else if (e.Button == MouseButtons.Middle)
            {
                HandleMiddleMouseButtonDown(e);
            }
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			
			if (e.Button == MouseButtons.Left)
			{
				HandleLeftMouseButtonUp(e);
			}
			else if (e.Button == MouseButtons.Right)
			{
				HandleRightMouseButtonUp(e);
			}
            else if (e.Button == MouseButtons.Middle)
            {
                HandleMiddleMouseButtonUp(e);
            }
		}
        
		private void HandleLeftMouseButtonDown(MouseEventArgs e)
		{
            bool wasSelectedElsewhere = false;
			Point mousePoint = new Point(e.X, e.Y);
            BasicControl theControl = null;
            BasicControl controlParent = null;
			// There is no break, so the last hit in enumeration order wins. OnPaint draws in that
			// same order, so this is the control painted on top.
			foreach (BasicControl thisControl in ControlManager.Controls)
			{
				if (thisControl.GetPointProximity(mousePoint) > 0)
				{
                    theControl = thisControl;
                    controlParent = thisControl.GetParentSelectableControl();
                    // Clicks are judged against the selectable parent. Clicking a child of a
                    // selected node counts as clicking the selected node.
                    if (!m_SelectedControls.Contains(theControl) && !m_SelectedControls.Contains(controlParent))
                    {
                        wasSelectedElsewhere = true;
                    }
				}
			}

            if (theControl == null || wasSelectedElsewhere) // we haven't clicked on a control, or the clicked control isn't selected yet
            {
                // unless shift is held down, clicking empty space or a control that is not
                // currently selected clears the existing selection
                if ((Control.ModifierKeys & Keys.Shift) != Keys.Shift)
                {
                    DeselectAll();
                    SelectionChanged();
                }
            }

			if (theControl != null)
			{
                // we've clicked on a selected control, but it's quite possible that
                // other controls are selected along with it, so we'll wait until
                // the mouse button goes up to signal for those to be removed when the mouse
                // hasn't moved so far, so we'll store this
                
                if (!m_SelectedControls.Contains(controlParent))
                {
                    SelectControl(controlParent);
                    m_UnselectionCandidate = null;
                    SelectionChanged();
                }
                else
                {
                    // An already selected control is not removed on mouse down, because the press
                    // may start a drag of the whole selection. Mouse up removes it only with Shift
                    // held and no movement in between.
                    m_UnselectionCandidate = controlParent;
                }

                // here we have all scene info and dragging, so we should set up to manage controls getting dragged around
                if (theControl is ConnectorControl)
                {
                    // Pressing a connector starts a connection instead of a move.
                    // m_DragFromControl is read by mouse up, by OnPaint and by the add-node menu.
                    m_MoveMode = MouseMoveMode.ConnectNodes;
                    m_DragFromControl = theControl;
                }
                else
                {
                    m_MoveMode = MouseMoveMode.MoveSelected;
                }
			}
			else
			{
                // we have to remember the state at the start of the drag
                m_MoveMode = MouseMoveMode.RectSelect;
                m_MouseDownPos = mousePoint;
			}

            Invalidate();
		}

        public void SelectSingleControl(BasicControl kControl)
        {
            // unselect all controls
            DeselectAll();

			// only select if the control is a child of parent
			bool controlFound = false;
			BasicControl childControl = null;
            foreach (BasicControl theControl in ControlManager.Controls)
            {
                if (theControl.Equals(kControl))
                {
					childControl = theControl.GetParentSelectableControl();
					controlFound = true;
					break;
                }
            }
			
			// select the control if it is a child of parent
			if (controlFound == true)
			{
				SelectControl(childControl);
				m_UnselectionCandidate = null;
				SelectionChanged();
			}
			
			// redraw
			Invalidate();
        }

		private void HandleLeftMouseButtonUp(MouseEventArgs e)
		{
			Point mousePoint = new Point(e.X, e.Y);

            try
            {
			    BasicControl theControl = null;
			    // Mouse up takes the first hit, unlike mouse down which takes the last.
			    foreach (BasicControl thisControl in ControlManager.Controls)
			    {
				    if (thisControl.GetPointProximity(mousePoint) > 0)
				    {
					    theControl = thisControl;
					    break;
				    }
			    }
			    
			    if (m_MoveMode == MouseMoveMode.ConnectNodes)
			    {
                    if (theControl is NodeControl)
                    {
                        // The cast holds because ConnectNodes is entered only when
                        // m_DragFromControl is a ConnectorControl.
                        CreateConnection((ConnectorControl)m_DragFromControl, (NodeControl)theControl);
                    }
			        // empty space up by click, give us a nice menu of options for adding new nodes at this point
                    else if (theControl == null)
			        {
                        // m_DragFromControl is not cleared here. The add-node menu handlers rely
                        // on it to wire the new node to the connector.
                        contextMenuAddNode.Show(this, m_LastMousePos);
			        }
			    }
			    else if (m_MoveMode == MouseMoveMode.MoveSelected)
			    {
                    // snap the selected node controls to the grid; always go through the refresh method,
                    // never round the X and Y on the control itself
                    foreach(BasicControl theSelectedControl in m_SelectedControls)
                    {
                        if (theSelectedControl is NodeControl)
                        {
                            ((NodeControl)theSelectedControl).RefreshXY();
                        }
                    }

                    // if the mouse hasn't moved since the button was pressed, the candidate
                    // is removed from the selection in reaction to shift+clicking
                    if (m_UnselectionCandidate != null && m_UnselectionCandidate == theControl && (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        m_SelectedControls.Remove(m_UnselectionCandidate);
                        m_UnselectionCandidate.Selected = false;
                    }
			    }
			    else if (m_MoveMode == MouseMoveMode.RectSelect)
			    {
				    // select any non-selected node controls whose entire bounding box lies
                    // within the selection rectangle
                    BasicControlCollection selectionQueue = new BasicControlCollection();
                    foreach (BasicControl thisControl in ControlManager.Controls)
                    {
                        if (thisControl is NodeControl)
                        {
                            NodeControl thisNodeControl = (NodeControl)thisControl;
                            // m_RectSelection is the rectangle last computed in OnPaint. A node is
                            // taken only when its whole rectangle lies inside, and lines are never
                            // rect-selected.
                            if (m_RectSelection.Contains(thisNodeControl.DataNode.Rectangle) && !m_SelectedControls.Contains(thisNodeControl))
                            {
                                selectionQueue.Add(thisNodeControl);
                            }
                        }
                    }

                    foreach (NodeControl nodeControl in selectionQueue)
                    {
                        SelectControl(nodeControl);
                    }

                    SelectionChanged();
			    }
                
			}
			finally
			{
				// This runs even if a connection or selection step throws, so the control never
				// stays stuck in a drag mode.
				if (m_MoveMode != MouseMoveMode.None)
				{
                    m_MoveMode = MouseMoveMode.None;
				}
                
                Invalidate();
			}

		}
        
        private void SelectionChanged()
        {
            // if we have a single NodeControl selected, set the property
            if (m_SelectedControls.Count == 1)
            {
                // The property grid shows a single selected node. Any other selection clears it.
                BasicControl singleSelectedControl = (BasicControl)m_SelectedControls[0];

                // can only display properties for a NodeControl at the moment
                if (singleSelectedControl is NodeControl)
                {
                    MainForm.SetEditObject(((NodeControl)singleSelectedControl).DataNode);
                    return;
                }
            }

            // if we've got multiple selected, or not selected a single control,
            // set the property to null
            MainForm.SetEditObject(null); // no properties please :)
        }

        private void HandleRightMouseButtonDown(MouseEventArgs e)
        {
        }

        private void HandleRightMouseButtonUp(MouseEventArgs e)
        {
            Point mousePoint = new Point(e.X, e.Y);
            BasicControl theControl=null;
            foreach (BasicControl thisControl in ControlManager.Controls)
            {
                if (thisControl.GetPointProximity(mousePoint) > 0)
                {
                    // Right click takes the first hit and works on its selectable parent.
                    theControl = thisControl.GetParentSelectableControl();
                    break;
                }
            }

            ContextMenu cm = null;

            if (theControl != null)
            {
                // select it first of all
                DeselectAll();
                SelectControl(theControl);
                SelectionChanged();
                Invalidate();

                // show the menu
                if (theControl is LineControl || theControl is NodeControl)
                {
                    cm = contextMenuInsertOnLine;
                }
            }

            if (cm == null)
            {
                cm = contextMenuCreateNode;
            }

            cm.Show(this, m_LastMousePos);
        }

        private void HandleMiddleMouseButtonDown(MouseEventArgs e)
        {
            // Scrolling is measured from this point until the middle button goes up.
            m_MoveMode = MouseMoveMode.Scroll;
            m_MouseDownPos = new Point(e.X, e.Y);
            Cursor = Cursors.SizeAll;
        }

        private void HandleMiddleMouseButtonUp(MouseEventArgs e)
        {
            m_MoveMode = MouseMoveMode.None;
            // Middle button up ends scrolling whatever mode was active.
            Cursor = Cursors.Default;
        }

		protected override void OnKeyDown(KeyEventArgs e)
		{
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Delete)
            {
                // delete the selected controls
                DeleteSelected();
                Invalidate();
            }

			// Shortcuts fire only with Ctrl alone, so Ctrl+Shift or Ctrl+Alt combinations fall
			// through.
			if (e.Control && !e.Alt && !e.Shift)
			{
				if (e.KeyCode == Keys.C)
				{
					CopySelectedToClipboard();
				}
				else if (e.KeyCode == Keys.V)
				{
					PasteFromClipboard();
				}
				else if (e.KeyCode == Keys.X)
				{
					// Cut is a copy followed by an ordinary delete, so the root node is never cut.
					CopySelectedToClipboard();
					DeleteSelected();
					Invalidate();
				}
			}
        }

		// Implement Cut, Copy, Paste, Delete for Node Controls
		private void CopySelectedToClipboard()
		{
			// validate un-needed copies
			if (m_SelectedControls.Count < 1) return;

			// mess around with clipboard
			XmlDocument xdoc = new XmlDocument();
			XmlElement xRoot = xdoc.CreateElement(DataLabel.Logic);
			xdoc.AppendChild(xRoot);
			BasicNodeCollection copyNodes = new BasicNodeCollection();
			foreach (BasicControl control in m_SelectedControls)
			{
				if (control is NodeControl)
				{
					NodeControl nodeControl = (NodeControl)control;
					copyNodes.Add(nodeControl.DataNode);
				}
			}
			// Only node controls are copied. Selected lines are skipped, and a selection holding
			// only lines still writes an empty Logic element.
			copyNodes.Serialize(xRoot);
			StringWriter sw = new StringWriter();
			xdoc.Save(sw);
			Clipboard.SetDataObject(sw.ToString(), true);
		}

		private void PasteFromClipboard()
		{
			// mess around with clipboard
			if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
			{
				// get clipboard text
				string data = Clipboard.GetDataObject().GetData((DataFormats.Text)).ToString();
				// Clipboard text that is not XML, or has no Logic element, is ignored and the page
				// is left as it was. Both failures happen before any node is added.
				try
				{
					// load xml from string
					XmlDocument xdoc = new XmlDocument();
					// With no resolver, loading clipboard text cannot make the parser fetch
					// external DTDs or entities.
					xdoc.XmlResolver = null;
					xdoc.LoadXml(data);
					XmlElement xRoot = XmlHelper.SafeSelectElement(xdoc, DataLabel.Logic);

					// process all the paste information
					CopyPasteProcessor processor = new CopyPasteProcessor();
					Point pointCursor = PointToClient(Control.MousePosition);
					processor.PrepareForPasting(xRoot, MainForm.ActiveSLEDDoc, pointCursor.X, pointCursor.Y);

					ObjectDepot depot = new ObjectDepot();
					BasicNodeCollection nodeCollection = new BasicNodeCollection();
					nodeCollection.Unserialize(xRoot, depot);
					// Add created nodes to the nodes collection
					foreach (BasicNode node in nodeCollection)
					{
						// Nodes join the page before FixupRefs runs. Their controls and connectors
						// are created only after the whole collection has been fixed up.
						MainForm.ActiveSLEDDoc.Logic.ActivePage.Nodes.Add(node);
					}
					nodeCollection.FixupRefs(MainForm.ActiveSLEDDoc, depot);

					// An empty paste leaves the current selection untouched.
					if (nodeCollection.Count > 0)
					{
						// deselect previously selected nodes
						DeselectAll();

						// select all the newly added nodes and place them on the screen, create the associated controls, listener setup
						// placement will be done BY the control based on the node's position property. we've done all that stuff at the copy side earlier.
						foreach (BasicNode node in nodeCollection)
						{
							NodeControl nodeControl = ControlManager.CreateControl(node);
							// Assigning through the setters before RefreshXY routes the
							// unserialized position through the same path as a freshly placed
							// node.
							nodeControl.X = nodeControl.X; // they have to snap to the grid
							nodeControl.Y = nodeControl.Y;
							nodeControl.RefreshXY();

							// select it
							SelectControl(nodeControl);
							ControlManager.CreateConnectorControls(node);
						}

						SelectionChanged();
					}


					// force repaint
					Invalidate();
				}
				catch (ElementNotFoundException)
				{
				}
				catch (XmlException)
				{
				}
			}
		}

        private void SelectControl(BasicControl control)
        {
            m_SelectedControls.Add(control);
            control.Selected = true;
        }

        private void SelectChildControlsOf(NodeControl control)
        {
            if (control == null)
            {
                return;
            }

            foreach (OutputJoint joint in control.DataNode.Outputs)
            {
                // each output can have multiple children, yet those children can have multiple parents...
                foreach (InputJoint connected in joint)
                {
                    // The Contains check stops shared descendants from being visited twice when
                    // branches rejoin. The starting control itself is never selected here.
                    NodeControl childControl = ControlManager.GetControlForNode(connected.Owner);
                    if (m_SelectedControls.Contains(childControl))
                    {
                        continue;
                    }

                    SelectControl(childControl);

                    SelectChildControlsOf(childControl);
                }
            }
        }

        private void DeselectAll()
        {
            foreach (BasicControl control in m_SelectedControls)
            {
                control.Selected = false;
            }
            m_SelectedControls.Clear();
        }

		protected void DeleteSelected()
		{
            // Each pass must shrink m_SelectedControls or this loop never ends. DeleteControl
            // removes the control from the selection first, including the root node it refuses to
            // delete. Deleting a node also deletes its lines, so selected lines on it leave the
            // selection in the same pass.
            while (m_SelectedControls.Count > 0)
			{
                // remove the last control first, all the controls will be 
                // automatically be removed from m_SelectedControls
                DeleteControl(m_SelectedControls[m_SelectedControls.Count - 1]);
            }
        }

        #endregion

#region Helper methods

        public void DestroyAllControls()
        {
            // Selected flags are not reset here, because the controls themselves are destroyed
            // next.
            m_SelectedControls.Clear();
            ControlManager.DestroyAllControls();
        }

		/// <summary>
		/// Delete a control, any control! Removes both the view data and the model data.
		/// </summary>
		/// <param name="theControl"></param>
		protected void DeleteControl(BasicControl theControl)
		{
            // Deselecting first is what lets the DeleteSelected loop make progress.
            if (m_SelectedControls.Contains(theControl))
            {
                theControl.Selected = false;
                m_SelectedControls.Remove(theControl);
            }

	        // remove all view data, remove all model data, and remove entries from the mapping
            if (theControl is LineControl)
            {
	            LineControl lineControl = (LineControl)theControl;
                // The model link is removed before the line's view control is destroyed.
                lineControl.FromJoint.Remove(lineControl.ToJoint);
                ControlManager.DestroyControl(theControl);
            }
			else if (theControl is NodeControl)
			{
                NodeControl theNodeControl = (NodeControl)theControl;

                // we should NEVER be trying to delete the root node
                if (theNodeControl.DataNode is RootNode)
                {
                    m_SelectedControls.Remove(theNodeControl);
                    theNodeControl.Selected = false;
                    return;
				}

				// so, scan for all LineControls inside the control manager that connect with 
				// theNodeControl's dataNode

				BasicControlCollection lineControls = new BasicControlCollection();
				foreach (BasicControl localControl in ControlManager.Controls)
				{
					if (localControl is LineControl)
					{
						if (((LineControl)(localControl)).FromJoint.Owner == theNodeControl.DataNode || ((LineControl)(localControl)).ToJoint.Owner == theNodeControl.DataNode)
						{
							lineControls.Add(localControl);
						}
					}
				}

				// remove all the lines attached to this control (the Remove call in DeleteControl
				// takes care of the joints)

				foreach (LineControl localLineControl in lineControls)
				{
					DeleteControl(localLineControl);
				}

                EditPage.Nodes.Remove(theNodeControl.DataNode);
                ControlManager.DestroyControl(theNodeControl);
            }

            // This also runs for every line deleted on the way to a node, so a node delete
            // recomputes the states several times.
            EditPage.DetermineSequenceStates();
            EditPage.DetermineCutawayStates();
        }

		protected void CreateConnection(OutputJoint fromJoint, InputJoint toJoint)
		{
			// A line control is created and the page states are recomputed only when the joint
			// accepts the link. When Add returns false, nothing on screen changes.
			if (fromJoint.Add(toJoint))
			{
				ControlManager.CreateControl(fromJoint, toJoint);

                EditPage.DetermineSequenceStates();
                EditPage.DetermineCutawayStates();
			}
		}

		/// <summary>
		/// Recursive method for locating cycles in graph
		/// </summary>
		/// <param name="fromNode">BasicNode to start checking from</param>
		/// <param name="currNode">BasicNode currently being checked</param>
		/// <returns></returns>
		protected bool CheckCircularConnection(BasicNode fromNode, BasicNode currNode)
		{
			// Returns true when fromNode can be reached by following outputs down from currNode.
			// Called with the drag source and the target, a true result means the new link would
			// close a loop. For A->B->C, dragging from C onto A walks A, then B, then finds C.
			bool ret=false;
			foreach (OutputJoint outJoint in currNode.Outputs)
			{
				foreach (InputJoint inJoint in outJoint)
				{
					if (fromNode == inJoint.Owner)
					{
						return true;
					}
					else if(inJoint.Owner.HasChildren())
					{
						// Once ret is true the || short-circuits, so the remaining siblings are
						// not searched.
						ret = (ret || CheckCircularConnection(fromNode, inJoint.Owner));
					}
				}
			}
			return ret;
		}
		
		protected void CreateConnection(ConnectorControl fromControl, NodeControl toControl)
		{
			bool bCircularConnection=false;
            BasicNode fromDataNode=fromControl.NodeControl.DataNode;
            bCircularConnection = CheckCircularConnection(fromDataNode, toControl.DataNode);
			// The walk starts at the target's children and never compares the target itself with
			// the source, so dropping a connector onto its own node is caught here instead.
			if (!bCircularConnection && fromControl.NodeControl != toControl)
			{
				InputJoint toJoint = toControl.DataNode.Input;
				
				// we have a ConnectorControl that we're dragging and a NodeControl that we're connecting to,
				// these connect by their mutually named dataNode joints.
                OutputJoint fromJoint = (OutputJoint)fromControl.Joint;

                // rely on this function to do the control/model hook up
				CreateConnection(fromJoint, toJoint);
			}
        }

#endregion

		private void menuANBlockingConditional_Click(object sender, EventArgs e)
		{
			AddNewDataNodeViaDrag(typeof(BlockingConditionalNode));
		}

        private void menuANBranch_Click(object sender, EventArgs e)
        {
            AddNewDataNodeViaDrag(typeof(BranchingConditionalNode));
        }

        private void menuANActionSet_Click(object sender, EventArgs e)
        {
            AddNewDataNodeViaDrag(typeof(ActionSetNode));
        }
        
        private void menuANTimeDelay_Click(object sender, EventArgs e)
        {
            AddNewDataNodeViaDrag(typeof(TimeDelayNode));
        }

        private void menuANGate_Click(object sender, EventArgs e)
        {
            AddNewDataNodeViaDrag(typeof(GateNode));
        }

        private void menuANSequenceStart_Click(object sender, EventArgs e)
        {
            AddNewDataNodeViaDrag(typeof(SequenceStartNode));
        }

        private void menuANSequenceEnd_Click(object sender, EventArgs e)
        {
            AddNewDataNodeViaDrag(typeof(SequenceEndNode));
        }

        private void menuItemNewBlockingConditional_Click(object sender, EventArgs e)
        {
            CreateDataNodeAt(typeof(BlockingConditionalNode), PointToClient(Control.MousePosition));
        }

        private void menuNewBranch_Click(object sender, EventArgs e)
        {
            CreateDataNodeAt(typeof(BranchingConditionalNode), PointToClient(Control.MousePosition));
        }

        private void menuNewActionSet_Click(object sender, EventArgs e)
        {
            CreateDataNodeAt(typeof(ActionSetNode), PointToClient(Control.MousePosition));
        }

        private void menuNewTimeDelay_Click(object sender, EventArgs e)
        {
            CreateDataNodeAt(typeof(TimeDelayNode), PointToClient(Control.MousePosition));
        }

        private void menuNewGate_Click(object sender, EventArgs e)
        {
            CreateDataNodeAt(typeof(GateNode), PointToClient(Control.MousePosition));
        }

        private void menuNewSequenceStart_Click(object sender, EventArgs e)
        {
            CreateDataNodeAt(typeof(SequenceStartNode), PointToClient(Control.MousePosition));
        }

        private void menuNewSequenceEnd_Click(object sender, EventArgs e)
        {
            CreateDataNodeAt(typeof(SequenceEndNode), PointToClient(Control.MousePosition));
        }

        private void menuInsertBlockingConditional_Click(object sender, EventArgs e)
        {
            InsertDataNode(typeof(BlockingConditionalNode));
        }

        private void menuInsertBranch_Click(object sender, EventArgs e)
        {
            InsertDataNode(typeof(BranchingConditionalNode));
        }

        private void menuInsertActionSet_Click(object sender, EventArgs e)
        {
            InsertDataNode(typeof(ActionSetNode));
        }

        private void menuInsertTimeDelay_Click(object sender, EventArgs e)
        {
            InsertDataNode(typeof(TimeDelayNode));
        }

        private void menuInsertGate_Click(object sender, EventArgs e)
        {
            InsertDataNode(typeof(GateNode));
        }

        private void menuInsertSequenceStart_Click(object sender, EventArgs e)
        {
            InsertDataNode(typeof(SequenceStartNode));
        }

        private void menuInsertSequenceEnd_Click(object sender, EventArgs e)
        {
            InsertDataNode(typeof(SequenceEndNode));
        }

        private void menuSelectChain_Click(object sender, EventArgs e)
        {
            // The selection comes from the right click that opened this menu. For a line, its
            // target node is selected as well. For a node, it is already selected, so only its
            // descendants are added.
            if (m_SelectedControls[0] != null)
            {
                if (m_SelectedControls[0] is LineControl)
                {
                    LineControl firstLine = (LineControl) m_SelectedControls[0];
                    NodeControl more = ControlManager.GetControlForNode(firstLine.ToJoint.Owner);
                    SelectControl(more);
                    SelectChildControlsOf(more);
                }
                else if (m_SelectedControls[0] is NodeControl)
                SelectChildControlsOf((NodeControl) m_SelectedControls[0]);
                Invalidate();
            }
        }
	}
}
