/*
 * A tree node that wraps one graph object, either a component or a nested node, together with a
 * transform, random scale and up-rotation options, fade distances and a container of child
 * PLANTNode objects. Setting Component keeps a wrapped node's Parent and Owner, and each child
 * branch node's ParentComponent, in step with it; it then pushes the change and raises
 * ComponentChanged. Fixup resolves the wrapped component against the owner's component list by
 * name, so copies that share a name end up as one shared instance. It then fixes up the component
 * and every child. AddNode and RemoveNode keep Parent links and raise NodeAdded and NodeRemoved.
 */
using System;
using Belief;
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.Controls.ViewPanel;
using GartaRa.Common.TypeEditors;
using GartaRa.Tools.SLED.Controls;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Dialogs;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTNodeComponent : PLANTObject
	{
		public event PLANTEventHandler	ComponentChanged;
		public event PLANTEventHandler	NodeAdded;
        public event PLANTEventHandler	NodeRemoved;

        /// <summary>
        /// Null unless a PLANTInstancedGraph's Root setter has assigned this node.
        /// </summary>
        PLANTInstancedGraph       m_kInstancedGraphOwner;

        /// <summary>
        /// Scale, Rotation and Position (sent as Translation) all read and write this one object.
        /// </summary>
        private Transform       m_kTransform;

		public PLANTNodeComponent()
		{
            m_kInstancedGraphOwner = null;
            m_kTransform = new Transform();
			Name = "No Component Selected";
			this.CreateRemote();
			TeslaClient.Instance.QueryRemoteObject(this);
		}

		PLANTGraphObject			m_kComponent;
		GenericPropertyContainer	m_kNodes;

		[EditPropertyAttribute(RemoteName="Component", Editor=typeof(PLANTComponentEditor), RemoteNull=true)]
		public PLANTGraphObject Component	
		{ 
			get{ return m_kComponent; }
			set
			{
                // Assigning the instanced graph this node is root of would make the graph contain
                // itself. Such an assignment is ignored, with no UpdateRemote and no event. Null
                // is always accepted.
                if (value == null || value != InstancedGraphOwner)
                {
                    bool bPreviouslyNull = (m_kComponent == null);
                    m_kComponent = value;
                    if (m_kComponent != null && m_kComponent is PLANTComponent)
                    {
                        // The name is regenerated only for the first non-null component or when
                        // the name is empty, so a later swap keeps the existing name.
                        if (bPreviouslyNull || Name.Length == 0)
                        {
                            Name = ((PLANTComponent)m_kComponent).GenerateWrapperName();
                        }
                    }

                    // A wrapped node joins the tree under this wrapper and inherits its Owner.
                    if (m_kComponent is PLANTNode)
                    {
                        m_kComponent.Parent = this;
                        m_kComponent.Owner = Owner;
                    }

                    // Each child branch node's ParentComponent follows the new component: it
                    // becomes the branch itself, or null for anything else.
                    foreach (PLANTNode kNode in Nodes)
                    {
                        if (kNode is PLANTBranchNode)
                        {
                            if (m_kComponent is PLANTBranch)
                            {
                                ((PLANTBranchNode) kNode).ParentComponent = (PLANTBranch) m_kComponent;
                            }
                            else
                            {
                                ((PLANTBranchNode) kNode).ParentComponent = null;
                            }
                        }
                    }

                    UpdateRemote();
                    if (ComponentChanged != null)
                        ComponentChanged(this, new PLANTEventArgs(m_kComponent));
                }
			}
		}
		
		public void AddNode(PLANTNode kNode)
		{
			Nodes.Add(kNode);
			// A branch node follows the component as the Component setter has it.
			if (kNode is PLANTBranchNode)
			{
				((PLANTBranchNode)kNode).ParentComponent = m_kComponent as PLANTBranch;
			}
			// Parent is set before Fixup runs, and NodeAdded fires only after both.
			kNode.Parent = this;
			kNode.Fixup();

			if (NodeAdded != null)
				NodeAdded(this, new PLANTEventArgs(kNode));
		}

		public void RemoveNode(PLANTNode kNode)
		{
			// A node that is not in the container is ignored: nothing is removed, Parent is
			// unchanged and no event fires.
			if (Nodes.Children.Contains(kNode))
			{
				Nodes.Remove(kNode);
				kNode.Parent = null;
				if (NodeRemoved != null)
					NodeRemoved(this, new PLANTEventArgs(kNode));
			}
		}

		public override void Fixup()
		{
			base.Fixup();

			if (Component != null)
			{
				if (Component is PLANTComponent) // will also include PLANTInstancedGraph
				{
					// use the owner's existing component if it exists
					PLANTComponent kExisting = Owner.GetComponent(Component.Name);
					// Example: two wrappers load separate copies named Leaf-3. The first finds
					// none and registers its copy. The second finds that one, destroys its own
					// copy's remote object and switches over through the Component setter, which
					// raises ComponentChanged.
					if ((kExisting != null) && (kExisting != this.Component))
					{
						Component.DestroyRemote();
						Component = kExisting;
					}
					else if (kExisting == null)
					{
						// Owner must be non-null here; AddComponent sets the component's Owner and
						// runs its Fixup.
						Owner.AddComponent((PLANTComponent) Component);
					}
				}
				// After a swap, this runs on the shared component.
				Component.Fixup();
			}

			// Children are re-parented on every Fixup, so a tree loaded without Parent links is
			// rebuilt from the top down.
			foreach (PLANTNode kNode in Nodes.Children)
			{
				kNode.Parent = this;
				kNode.Fixup();
			}
		}

		public override bool Contains (PLANTObject o)
		{
			// Search order is the base check, then the wrapped component, then each child in turn,
			// stopping at the first hit.
			bool bRet = base.Contains(o);
			if (!bRet)
			{
				if (Component != null && Component.Contains(o))
				{
					bRet = true;
				}
				else
				{
					foreach (PLANTNode kNode in Nodes)
					{
						if (kNode.Contains(o))
						{
							bRet = true;
							break;
						}
					}
				}
			}

			return bRet;
		}

		[EditPropertyAttribute(RemoteName="Nodes", Hidden=true)]
		public GenericPropertyContainer Nodes
		{
			get
			{
				return m_kNodes;
			}
			set
			{
				m_kNodes = value;
			}
		}

		public void DestroyComponentTemplateInstances(PLANTComponent c)
		{
			// Only forwards the call to the children; the wrapped component itself is left alone
			// here.
			foreach (PLANTNode node in Nodes)
			{
				node.DestroyComponentTemplateInstances(c);
			}
		}

        public PLANTInstancedGraph InstancedGraphOwner
        {
            get
            {
                return m_kInstancedGraphOwner;
            }
            set
            {
                m_kInstancedGraphOwner = value;
            }
        }

        public override string ToString()
        {
            // Shows the wrapped component's name, not this wrapper's Name.
            if (Component != null)
            {
                return Component.Name;
            }
            return "null";
        }

        // Transform properties
		[EditPropertyAttribute(RemoteName="Scale")]
		public float Scale
		{
			get
			{
				return m_kTransform.Scale;
			}
			set
			{
				m_kTransform.Scale = value;
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="Rotation", Hidden=true)]
		public Matrix Rotation
		{
			get
			{
				return m_kTransform.Rotation;
			}
			set
			{
				m_kTransform.Rotation = value;
				UpdateRemote();
			}
		}

		private bool m_bRandomUpRotation;

		[EditPropertyAttribute(RemoteName="RandomUpRotation")]
		public bool RandomUpRotation
		{
			get
			{
				return m_bRandomUpRotation;
			}
			set
			{
				m_bRandomUpRotation = value;
				UpdateRemote();
			}
		}

		private FloatRange m_kRandomScaleRange;
		
		[EditPropertyAttribute(RemoteName="RandomScaleRange")]
		public FloatRange RandomScaleRange
		{
			get
			{
				return m_kRandomScaleRange;
			}
			// This setter does not call UpdateRemote.
			set
			{
				m_kRandomScaleRange = value;
			}
		}

		[EditPropertyAttribute(RemoteName="Translation")]
		public Vector3D Position
		{
			get
			{
				return m_kTransform.Position;
			}
			set
			{
				m_kTransform.Position = value;
				UpdateRemote();
			}
		}

		// End transform properties

		private float			 m_fFadeInBegin;
		/// <summary>
		/// The four fade values are stored as given; no ordering among them is enforced.
		/// </summary>
		private float			 m_fFadeInFull;
		private float			 m_fFadeOutBegin;
		private float			 m_fFadeOutFull;

		[EditPropertyAttribute(RemoteName="FadeInBegin")]
		public float FadeInBegin
		{
			get
			{
				return m_fFadeInBegin;
			}
			set
			{
				m_fFadeInBegin = value;
                UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="FadeInFull")]
		public float FadeInFull
		{
			get
			{
				return m_fFadeInFull;
			}
			set
			{
				m_fFadeInFull = value;
                UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="FadeOutBegin")]
		public float FadeOutBegin
		{
			get
			{
				return m_fFadeOutBegin;
			}
			set
			{
				m_fFadeOutBegin = value;
                UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="FadeOutFull")]
		public float FadeOutFull
		{
			get
			{
				return m_fFadeOutFull;
			}
			set
			{
				m_fFadeOutFull = value;
                UpdateRemote();
			}
		}
	}
}
