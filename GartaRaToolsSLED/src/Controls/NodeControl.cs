/*
 * Represents one BasicNode as a BasicControl managed by a ControlManager. Moves arrive as deltas
 * in OnMove and build up in an unclamped position held here. Each change writes a bounded,
 * grid-snapped copy to the node's X and Y, so moves through this control leave the node on grid
 * points while small drags still add up. Selecting the control asks the manager to create a
 * ConnectorControl for each output joint, and deselecting destroys them. Painting and dialogs are
 * handed to the node, and a ToolTip bound to the manager's LogicControl shows the node's tip or
 * error while the mouse hovers.
 */
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Common.Collections;
using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Controls
{
    public class NodeControl : BasicControl
    {
        private BasicNode m_DataNode    = null;
        /// <summary>
        /// Unclamped, unsnapped position; keeping it apart from the node's snapped position lets
        /// moves smaller than a grid step build up.
        /// </summary>
        private int       m_MouseX      = 0;
        private int       m_MouseY      = 0;
        
        private ToolTip   m_kTip;

        /// <summary>
        /// Connector controls exist only while this node is selected.
        /// </summary>
        private BasicControlCollection m_ConnectionControls = new BasicControlCollection();

        public NodeControl(ControlManager manager) : base (manager)
        {

        }

        public NodeControl(ControlManager manager, BasicNode kNode) : base(manager)
        {
            m_kTip = new ToolTip();
            // Mono's ToolTip never finds the logic view, an MDI child, to be the active form, and
            // may still pop up the tip of a node the mouse has only passed over.
            m_kTip.ShowAlways = true;
            // Active is switched by OnHoveringChanged, so cancelling every popup while inactive
            // ties the tip to hovering over this node.
            m_kTip.Popup += delegate(object sender, PopupEventArgs e) { e.Cancel = !m_kTip.Active; };

            if (kNode != null)
            {
                DataNode = kNode;
                m_kTip.SetToolTip(manager.LogicControl, DataNode.GetToolTip());
                // Starts inactive so nothing shows until the mouse hovers over the node.
                m_kTip.Active = false;
            }           
        }

        public BasicNode DataNode
        {
            get
            {
                return m_DataNode;
            }
            set
            {
                m_DataNode = value;
                // Resyncs the built-up position with the node so the next move starts from where
                // the node really is.
                RefreshXY();
            }
        }

        public int X
        {
            get 
            { 
                return m_MouseX; 
            }
            set 
            { 
                m_MouseX = value; 
                // Each change clamps and snaps the new value into the node again.
                UpdateNodeXY(); 
            }
        }

        public int Y
        {
            get 
            { 
                return m_MouseY; 
            }
            set 
            { 
                m_MouseY = value; 
               UpdateNodeXY(); 
            }        
        }

        public override void OnMove(int dX, int dY)
        {
            m_MouseX += dX;
            m_MouseY += dY;

            UpdateNodeXY();
        }

        public void RefreshXY()
        {
            // Copies the position back without snapping; call this after the node's position
            // changes elsewhere so later deltas start from it.
            m_MouseX = m_DataNode.X;
            m_MouseY = m_DataNode.Y;

        }

        protected void UpdateNodeXY()
        {
            int iX = m_MouseX;
            int iY = m_MouseY;

            // x bounds check
            if (iX < 0)
            {
                iX = 0;
            }
            // Keeps the node's right edge within the manager's control width: a 100-wide node in a
            // 1000-wide area is capped at x 900.
            if (iX > Manager.ControlSize.Width - m_DataNode.Width) 
            {
                iX = Manager.ControlSize.Width - m_DataNode.Width;
            }  

            // y bounds check
            if (iY < 0)
            {
                iY = 0;
            }
            if (iY > Manager.ControlSize.Height - m_DataNode.Height) 
            {
                iY = Manager.ControlSize.Height - m_DataNode.Height;
            }

            // Clip to grid
            int iHalfGridSize = Settings.GridSize / 2;
            // Adding half a grid step before truncating rounds to the nearest grid line: with a
            // step of 10, 14 becomes 19 and then 10, while 15 becomes 20.
            int iIX = iX + iHalfGridSize;
            int iIY = iY + iHalfGridSize;

            int iClipX = iIX - (iIX % Settings.GridSize);
            int iClipY = iIY - (iIY % Settings.GridSize);

            m_DataNode.X = iClipX;
            m_DataNode.Y = iClipY;
        }

        public override int GetPointProximity(Point point)
        {
            // Only points strictly inside the node's rectangle score 1; points on the edges or
            // outside score 0.
            if (point.X > DataNode.X && 
                point.X < DataNode.X + DataNode.Width && 
                point.Y > DataNode.Y && 
                point.Y < DataNode.Y + DataNode.Height)
            {
                return 1;
            }

            return 0;
        }

        public override void OnActivate()
        {
            Form dlg = m_DataNode.GetDialog();
            if (dlg != null)
            {
                dlg.ShowDialog();
                // Runs after the dialog closes, whatever result it returned.
                m_DataNode.PostDialogProcessing();
            }
        }

        public override BasicControl GetParentSelectableControl()
        {
            return this;
        }

        public override void OnPaint(PaintEventArgs e)
        {
            // The node draws itself using the current selected and hovering state.
            m_DataNode.OnPaint(e, Selected, Hovering);
        }

        protected override void OnSelectedChanged(bool bSelected)
        {
            if (bSelected)
            {
                // Connectors are built fresh on each selection from the node's current outputs.
                CreateConnectionControls();
            }
            else
            {
                DeleteConnectionControls();
            }
        }

        protected void CreateConnectionControls()
        {
            foreach (OutputJoint joint in m_DataNode.Outputs)
            {
                ConnectorControl control = Manager.CreateControl(joint);
                // Back-link so each connector knows the node control it belongs to.
                control.NodeControl = this;
                m_ConnectionControls.Add(control);
            }
        }

        protected void DeleteConnectionControls()
        {
            foreach (ConnectorControl control in m_ConnectionControls)
            {
                // Each connector is removed through the manager before the list is emptied.
                Manager.DestroyControl(control);
            }
            m_ConnectionControls.Clear();
        }

        protected override void OnHoveringChanged(bool bHovering)
        {        
            bool toolTips;
            Preferences.Retrieve("ToolTipsOn", out toolTips, true);

            // Mono's ToolTip decides whether to show only on MouseEnter or SetToolTip, so a tip it
            // still counts as up from a pass over the node is cleared, and Active is set first.
            m_kTip.Hide(Manager.LogicControl);
            // Error messages show on hover regardless of the ToolTipsOn preference; the ordinary
            // tip also needs that preference to be on.
            if (DataNode.Error)
            {            
                m_kTip.Active = bHovering;                                
                m_kTip.SetToolTip(Manager.LogicControl, DataNode.ErrorMsg);
            }            
            else
            {   
                m_kTip.Active = bHovering && toolTips;
                m_kTip.SetToolTip(Manager.LogicControl, DataNode.GetToolTip());
            }
        }
    }
}
