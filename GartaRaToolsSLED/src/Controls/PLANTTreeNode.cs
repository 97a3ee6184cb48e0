/*
 * Tree view nodes that mirror a graph of PLANT objects and keep in step with it through the
 * objects' events. Each node shows its object's Name and updates when NameChanged fires. A
 * PLANTNode's tree node lists its components, but a component holding another PLANTNode is shown
 * directly as that node's tree node. A component's tree node lists the PLANTNodes attached to it,
 * so the two kinds alternate and whole subtrees are built recursively in the constructors. Add and
 * remove events insert or drop children. EditAfterCreation opens the next added child for label
 * editing once.
 */
using System;
using System.Windows.Forms;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	class PLANTTreeNode : TreeNode
	{
		private PLANTObject m_kPLANTObject;
		/// <summary>
		/// One-shot flag: the next child added through an event expands this node, starts label
		/// editing on that child, and then clears the flag.
		/// </summary>
		private bool m_bEditAfterCreation = false;

		public PLANTTreeNode( PLANTObject o ) : base()
		{
			m_kPLANTObject = o;

			Text = o.Name;
			o.NameChanged += new EventHandler(HandleNameChange);
		}

		#region Properties

		public PLANTObject PLANTObject
		{
			get { return m_kPLANTObject; }
		}
		public bool EditAfterCreation
		{
			get { return m_bEditAfterCreation; }
			set { m_bEditAfterCreation = value; }
		}

		#endregion

		#region Event Handlers

		public virtual void HandleNameChange( object sender, EventArgs e )
		{
			Text = m_kPLANTObject.Name;
		}

		#endregion
	}


	class PLANTNodeTreeNode : PLANTTreeNode
	{
		public PLANTNodeTreeNode( PLANTNode n ) : base( n )
		{
			// Image 0 marks a PLANTNode.
			ImageIndex = SelectedImageIndex = 0;
			// Register our event handlers with the PLANTNode
			n.ComponentAdded += new PLANTEventHandler(HandleComponentAdded);
			n.ComponentRemoved += new PLANTEventHandler(HandleComponentRemoved);

			foreach ( PLANTNodeComponent Component in n.Components.Children )
			{
				// Add the nodes.
				if ( Component.Component == null || Component.Component is PLANTComponent )
				{
					Nodes.Add( new PLANTNodeComponentTreeNode( Component ) );
				}
				else if ( Component.Component is PLANTNode )
				{
					Nodes.Add( new PLANTNodeTreeNode( (PLANTNode)Component.Component ) );
				}
			}
		}

		#region Properties

		public PLANTNode PLANTNode
		{
			get { return (PLANTNode)PLANTObject; }
		}

		#endregion

		#region Event Handlers

		private void HandleComponentAdded( object sender, PLANTEventArgs e )
		{
			PLANTTreeNode Node;

			PLANTNodeComponent NodeComponent = (PLANTNodeComponent)e.PLANTObject;
			if ( NodeComponent.Component == null || NodeComponent.Component is PLANTComponent )
			{
				Node = new PLANTNodeComponentTreeNode( NodeComponent );
			}
			else
			{
				Node = new PLANTNodeTreeNode( (PLANTNode)NodeComponent.Component );
			}
			Nodes.Add( Node );

			// Expands this node before BeginEdit so the new child is shown while its label is
			// edited, then clears the flag.
			if ( EditAfterCreation )
			{
				Expand();
				Node.BeginEdit();
				EditAfterCreation = false;
			}
		}
		private void HandleComponentRemoved( object sender, PLANTEventArgs e )
		{
			// Search for the PLANTObject in our nodes.
			foreach ( PLANTTreeNode Component in Nodes )
			{
				if ( Component is PLANTNodeComponentTreeNode )
				{
					if ( Component.PLANTObject != e.PLANTObject )
						continue;

					Nodes.Remove( Component );
					// The loop stops right after Remove, so the collection is not enumerated
					// further once it has changed.
					break;
				}
				else if ( Component is PLANTNodeTreeNode )
				{
					if ( ((PLANTNodeComponent)e.PLANTObject).Component == Component.PLANTObject )
					{
						Nodes.Remove( Component );
						break;
					}
				}
			}
		}

		#endregion

	}

	class PLANTNodeComponentTreeNode : PLANTTreeNode
	{

		public PLANTNodeComponentTreeNode( PLANTNodeComponent c ) : base( c )
		{
			SetComponentIcon();

			// Register for component/node changes.
			c.NodeAdded += new PLANTEventHandler(HandleNodeAdded);
			c.NodeRemoved += new PLANTEventHandler(HandleNodeRemoved);
			c.ComponentChanged += new PLANTEventHandler(HandleComponentChanged);

			// Add all of our children.
			foreach ( PLANTNode Node in c.Nodes.Children )
			{
				Nodes.Add( new PLANTNodeTreeNode( Node ) );
			}
		}

		#region Properties

		public PLANTNodeComponent PLANTNodeComponent
		{
			get	{	return (PLANTNodeComponent)PLANTObject; }
		}

		/// <summary>
		/// The icon follows the held component's type: 6 empty, 1 branch, 2 leaf, 3 foliage, 4
		/// instanced graph, 7 detail model. Other types keep the current index. It runs again
		/// whenever ComponentChanged fires.
		/// </summary>
		protected void SetComponentIcon()
		{
			if ( PLANTNodeComponent.Component == null )
				ImageIndex = SelectedImageIndex = 6;
			else if ( ( PLANTNodeComponent.Component ) is PLANTBranch )
				ImageIndex = SelectedImageIndex = 1;
			else if ( ( PLANTNodeComponent.Component ) is PLANTLeaf )
				ImageIndex = SelectedImageIndex = 2;
			else if ( ( PLANTNodeComponent.Component ) is PLANTFoliage )
				ImageIndex = SelectedImageIndex = 3;
			else if ( ( PLANTNodeComponent.Component ) is PLANTInstancedGraph )
				ImageIndex = SelectedImageIndex = 4;
			else if ( ( PLANTNodeComponent.Component ) is PLANTDetailModel )
				ImageIndex = SelectedImageIndex = 7;
		}

		#endregion

		#region Event Handlers

		private void HandleNodeAdded( object sender, PLANTEventArgs e )
		{
			PLANTNodeTreeNode Node = new PLANTNodeTreeNode( (PLANTNode)e.PLANTObject );
			Nodes.Add( Node );
			if ( EditAfterCreation )
			{
				Expand();
				Node.BeginEdit();
				EditAfterCreation = false;
			}
		}

		private void HandleNodeRemoved( object sender, PLANTEventArgs e )
		{
			// Every child here is cast to PLANTNodeTreeNode. Only the first match is removed, and
			// the loop then stops.
			foreach ( PLANTNodeTreeNode Node in Nodes )
			{
				if ( Node.PLANTObject == e.PLANTObject )
				{
					Nodes.Remove( Node );
					break;
				}
			}
		}
		
		private void HandleComponentChanged( object sender, PLANTEventArgs e )
		{
			SetComponentIcon();
		}

		#endregion

	}

	class PLANTComponentTreeNode : PLANTTreeNode
	{
		public PLANTComponentTreeNode( PLANTComponent n ) : base( n )
		{
			// Uses the same icon numbers as SetComponentIcon, but with no image for an empty
			// component.
			if ( n is PLANTBranch )
				ImageIndex = SelectedImageIndex = 1;
			else if ( n is PLANTLeaf )
				ImageIndex = SelectedImageIndex = 2;
			else if ( n is PLANTFoliage )
				ImageIndex = SelectedImageIndex = 3;
			else if ( n is PLANTInstancedGraph )
				ImageIndex = SelectedImageIndex = 4;
			else if ( n is PLANTDetailModel )
				ImageIndex = SelectedImageIndex = 7;
		}

		#region Properties

		public PLANTComponent PLANTComponent
		{
			get { return (PLANTComponent)PLANTObject; }
		}

		#endregion

	}

	class PLANTInstancedGraphTreeNode : PLANTTreeNode
	{
		/// <summary>
		/// Adds the graph's root component subtree once, at construction, if there is a root.
		/// </summary>
		public PLANTInstancedGraphTreeNode( PLANTInstancedGraph n ) : base( n )
		{
			SelectedImageIndex = ImageIndex = 4;

			// Add our root, if we have one..
			if ( n.Root != null )
				Nodes.Add( new PLANTNodeComponentTreeNode( n.Root ) );
		}

		#region Properties

		public PLANTInstancedGraph PLANTInstancedGraph
		{
			get { return (PLANTInstancedGraph)PLANTObject; }
		}
		
		#endregion

	}

}
