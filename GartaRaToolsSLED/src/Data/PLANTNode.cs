/*
 * A plant graph node that owns a container of node components and raises events when one is added
 * or removed. Adding a component sets its parent to this node and fixes it up, so it picks up the
 * node's owner. Fixup repeats this for every child after the base call. Contains checks this node
 * and then each component.
 */
using System;
using System.Runtime.CompilerServices;
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTNode : PLANTGraphObject
	{
		public event PLANTEventHandler ComponentAdded;
		public event PLANTEventHandler ComponentRemoved;

		GenericPropertyContainer	m_kComponents;
		float				m_fLODCullValue;
		
		public PLANTNode()
		{
			// Default value for this is pretty damn high.
			m_fLODCullValue = 1000000.0f;
		}

        /// <summary>
        /// Parent must be set before c.Fixup, because Fixup copies Owner from Parent.
        /// ComponentAdded fires last, with the component as the event's object.
        /// </summary>
        public void AddComponent(PLANTNodeComponent c)
        {
            Components.Add(c);
            
            // Update the node component's owner field
            c.Parent = this;
            c.Fixup();

            if(this.ComponentAdded != null)
            {
                PLANTEventArgs e = new PLANTEventArgs(c);
                this.ComponentAdded(this, e);
            }
        }

        public void RemoveComponent(PLANTNodeComponent c)
        {
            // Removing a component that is not present does nothing and raises no event.
            if (Components.Children.Contains(c))
            {
                Components.Remove(c);

                c.Parent = null;
			
                if(this.ComponentRemoved != null)
                {
                    PLANTEventArgs e = new PLANTEventArgs(c);
                    this.ComponentRemoved(this, e);
                }
            }
        }

		/// <summary>
		/// Clears each direct reference to the template c, then passes c on to every component's
		/// own DestroyComponentTemplateInstances.
		/// </summary>
		public void DestroyComponentTemplateInstances( PLANTComponent c )
		{
			foreach( PLANTNodeComponent nc in Components )
			{
				if( nc.Component == c )
				{
					nc.Component = null;
				}

				nc.DestroyComponentTemplateInstances( c );
			}
		}

		[EditProperty( RemoteName = "Components", Hidden = true )]
		public GenericPropertyContainer Components
		{
			get
			{
				return m_kComponents;
			}
			set
			{
				m_kComponents = value;
			}
		}

		[EditProperty( RemoteName = "LODCullValue" )]
		public float LODCullValue
		{
			get
			{
				return m_fLODCullValue;
			}
			set
			{
				m_fLODCullValue = value;
				UpdateRemote();
			}
		}
		public override string ToString()
		{
			return Name;
		}
		/// <summary>
		/// True when Parents holds two or more entries.
		/// </summary>
		public bool Linked
		{
			get
			{
				return Parents.Count > 1;
			}
		}

		public override void Fixup()
		{
			base.Fixup();

			foreach( PLANTObject o in Components.Children )
			{
				o.Parent = this;
				o.Fixup();
			}
		}

		public override bool Contains( PLANTObject o )
		{
			bool bContains = base.Contains( o );

			if( !bContains )
			{
				foreach( PLANTNodeComponent c in Components )
				{
					if( c.Contains( o ) == true )
					{
						bContains = true;
						break;
					}
				}
			}

			return bContains;
		}
	}
}
