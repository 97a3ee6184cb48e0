/*
 * Creates node, connector and line controls and adds each to one shared collection. Node controls
 * are also mapped from their data node, so GetControlForNode can find them; connectors and lines
 * live only in the collection. DestroyControl drops the map entry before removing the control.
 * DestroyAllControls empties both at once. ControlSize reads from the LogicControl, so that must
 * be set before ControlSize is read.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Controls;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Creates and keeps track of the controls of the logic editor.
	/// </summary>
	public class ControlManager
	{
		LogicControl m_LogicControl = null;

		BasicControlCollection m_Controls = new BasicControlCollection();

		/// <summary>
		/// Maps each BasicNode to its NodeControl; only CreateControl(BasicNode) adds entries.
		/// </summary>
		Hashtable m_DataNodeToControlMap = new Hashtable();

		public ControlManager()
		{

		}

		public Size ControlSize
		{
			get
			{
				return m_LogicControl.Size;
			}
		}

		public LogicControl LogicControl
		{
			set
			{
				m_LogicControl = value;
			}
			get
			{
				return m_LogicControl;
			}
		}

		public BasicControlCollection Controls
		{
			get
			{
				return m_Controls;
			}
		}

		public NodeControl CreateControl( BasicNode theNode )
		{
			if( theNode == null )
			{
				throw new ArgumentNullException( "theNode" );
			}

			NodeControl nodeControl = new NodeControl( this, theNode );

			m_Controls.Add( nodeControl );

			// Hashtable.Add throws ArgumentException for a node already mapped, so each node can
			// have only one control here. By the time it throws, the new control has already been
			// added to m_Controls.
			m_DataNodeToControlMap.Add( theNode, nodeControl );

			return nodeControl;
		}

		/// <summary>
		/// Create a line control for every connection from the outputs of a node
		/// </summary>
		/// <param name="theNode"></param>
		public void CreateConnectorControls( BasicNode theNode )
		{
			JointCollection joints = theNode.Outputs;

			foreach( OutputJoint joint in joints )
			{
				// Enumerating an output joint yields the input joints it connects to, and one
				// LineControl is made per pair. For example, outputs with two and one connections
				// give three lines. No ConnectorControls are created here.
				foreach( InputJoint inputJoint in joint )
				{
					CreateControl( joint, inputJoint );
				}
			}
		}

		/// <summary>
		/// Create a connector control for a joint
		/// </summary>
		/// <param name="theJoint"></param>
		/// <returns></returns>
		public ConnectorControl CreateControl( OutputJoint theJoint )
		{
			if( theJoint == null )
			{
				throw new ArgumentNullException( "theJoint" );
			}

			ConnectorControl connectorControl = new ConnectorControl( this );

			connectorControl.Joint = theJoint;

			m_Controls.Add( connectorControl );

			return connectorControl;
		}

		/// <summary>
		/// Create a line control between two joints
		/// </summary>
		/// <param name="fromJoint"></param>
		/// <param name="toJoint"></param>
		/// <returns></returns>
		public LineControl CreateControl( OutputJoint fromJoint, InputJoint toJoint )
		{
			if( fromJoint == null )
			{
				throw new ArgumentNullException( "fromJoint" );
			}

			if( toJoint == null )
			{
				throw new ArgumentNullException( "toJoint" );
			}

			LineControl lineControl = new LineControl( this );

			lineControl.FromJoint = fromJoint;
			lineControl.ToJoint = toJoint;

			m_Controls.Add( lineControl );

			return lineControl;
		}

		public void DestroyControl( BasicControl theControl )
		{
			// The map entry has to go first, while the control's DataNode can still be reached
			// through it.
			PreDestroyControl( theControl );

			m_Controls.Remove( theControl );
		}

		protected void PreDestroyControl( BasicControl theControl )
		{
			if( theControl is NodeControl )
			{
				NodeControl nodeControl = (NodeControl)theControl;

				m_DataNodeToControlMap.Remove( nodeControl.DataNode );
			}
		}

		public void DestroyAllControls()
		{
			// The map is cleared along with the controls, so PreDestroyControl is not needed here.
			m_Controls.Clear();
			m_DataNodeToControlMap.Clear();
		}

		public NodeControl GetControlForNode( BasicNode theNode )
		{
			// The Hashtable indexer returns null for a node with no control, so callers get null
			// rather than an exception.
			NodeControl nodeControl = (NodeControl)m_DataNodeToControlMap[ theNode ];

			return nodeControl;
		}
	}
}
