/*
 * Root of a plant. It owns the node tree, the flat list of shared components and a container of
 * seed wrappers, and it acts as Owner for everything in them. Loading runs Fixup(PLANTFile), which
 * registers the file's components, with instanced graphs last, and then fixes up the node tree,
 * where wrappers resolve components by name through GetComponent. RemoveComponent unregisters a
 * component, strips its instances from the tree and destroys its remote object. Seed values are
 * kept unique.
 */
using System;
using System.Collections;
using Belief;
using Belief.Math3D;
using GartaRa.Common.Controls;

namespace GartaRa.Tools.SLED.Data
{
	public class PLANTPlant : PLANTObject
	{
		public event PLANTEventHandler	ComponentAdded;
		public event PLANTEventHandler	ComponentRemoved;

		public PLANTPlant()
		{
			m_fFarCullDistance = 5000;
            m_fMaxHeight = 10;
			m_kSeedContainer = new GenericPropertyContainer();
			m_kComponents = new ArrayList();
			this.CreateRemote();

			// The plant is its own Owner. This is set after CreateRemote and before the root is
			// built, so the root can take it.
			Owner = this;

			m_kRoot = new PLANTSimpleNode();
			m_kRoot.Name = "Root";
			m_kRoot.Parent = this;
			m_kRoot.Owner = this;
			// Pushed only once the root exists.
			UpdateRemote();
		}

		PLANTNode					m_kRoot;
		string						m_sMasterTextureName;
		int							m_iVIFSize;
		float						m_fFarCullDistance;
		float						m_fMaxHeight;
		GenericPropertyContainer	m_kSeedContainer;

		[EditPropertyAttribute(RemoteName="Root", Hidden=true)]
		public PLANTNode Root
		{
			get
			{
				return m_kRoot;
			}
			set
			{
				m_kRoot = value;
				// Only Parent is set here; the new root gets Owner on the next Fixup.
				m_kRoot.Parent = this;
				UpdateRemote();
			}
		}

		[EditPropertyAttribute(RemoteName="MasterTextureName")]
		public string MasterTextureName
		{
			get
			{
				return m_sMasterTextureName;
			}
			set
			{
				m_sMasterTextureName = value;
				if (m_sMasterTextureName != null && m_sMasterTextureName.Length > 0)
				{
					int iIndex = m_sMasterTextureName.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
					if (iIndex > -1)
					{
						int iExtensionIndex = m_sMasterTextureName.LastIndexOf('.');
						if (iExtensionIndex >= iIndex)
						{
							m_sMasterTextureName = m_sMasterTextureName.Substring(iIndex, iExtensionIndex - iIndex);
							UpdateRemote();
						}
					}
				}
			}
		}

		[EditPropertyAttribute(RemoteName="VIFSize")]
		public int VIFSize
		{
			get
			{
				return m_iVIFSize;
			}
			set
			{
				// VIFSize, FarCullDistance and MaxHeight store their values without calling
				// UpdateRemote.
				m_iVIFSize = value;
			}
		}

		[EditPropertyAttribute(RemoteName="FarCullDistance")]
		public float FarCullDistance
		{
			get
			{
				return m_fFarCullDistance;
			}
			set
			{
				m_fFarCullDistance = value;
			}
		}

		[EditPropertyAttribute(RemoteName="MaxHeight")]
		public float MaxHeight
		{
			get
			{
				return m_fMaxHeight;
			}
			set
			{
				m_fMaxHeight = value;
			}
		}

		[EditPropertyAttribute(RemoteName="SeedContainer")]
		public GenericPropertyContainer SeedContainer
		{
			get
			{
				return m_kSeedContainer;
			}
			set
			{
				m_kSeedContainer = value;
			}
		}

		// don't fixup children who are PLANTComponents here
		// PLANTNodeComponent is responsible for that
		public override void Fixup()
		{
			Owner = this;
			m_kRoot.Owner = this;
			m_kRoot.Fixup();
		}

		public void Fixup(PLANTFile f)
		{
			// set the owners for the file
			ArrayList kDeferredInstancedGraphs = new ArrayList();

			// Instanced graphs are held back so that plain components are registered first. A
			// graph's Fixup reaches its node tree, whose wrappers look components up by name and
			// would otherwise register their own copies ahead of the file's.
			foreach (PLANTObject o in f.Objects.Children)
			{
				if (o is PLANTComponent)
				{
					if (!(o is PLANTInstancedGraph))
					{
						AddComponent((PLANTComponent) o);
						o.Fixup();
					}
					else
					{
						kDeferredInstancedGraphs.Add(o);
					}
				}
			}

			foreach (PLANTInstancedGraph kInstancedGraph in kDeferredInstancedGraphs)
			{
				AddComponent((PLANTComponent) kInstancedGraph);
				kInstancedGraph.Fixup();
			}

			// The node tree is fixed up last, once every component is registered.
			Fixup();
		}

		private ArrayList	m_kComponents;

		public ArrayList Components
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

		/// <summary>
		/// Linear search that returns the first exact, case-sensitive name match, or null when none
		/// matches.
		/// </summary>
		public PLANTComponent GetComponent(string Name)
		{
			PLANTComponent			kComponent = null;

			foreach (PLANTComponent kComp in Components)
			{
				if (kComp.Name == Name)
				{
					kComponent = kComp;
					break;
				}
			}

			return kComponent;
		}

		public void AddComponent(PLANTComponent c)
		{
			// Owner is set before Fixup because wrappers inside the component call
			// Owner.GetComponent. There is no duplicate check, so adding the same component twice
			// lists it twice.
			c.Owner = this;
			c.Fixup();
			m_kComponents.Add(c);

			if (ComponentAdded != null)
				ComponentAdded(this, new PLANTEventArgs(c));
		}

		public void RemoveComponent(PLANTComponent c)
		{
			// Order: unlist the component, notify listeners, remove its instances from the tree,
			// and destroy its remote object last.
			m_kComponents.Remove(c);

			if (ComponentRemoved != null)
				ComponentRemoved(this, new PLANTEventArgs(c));

			Root.DestroyComponentTemplateInstances(c);
			c.DestroyRemote();
		}

        // Random number stuff
        public void RefreshRandomSeed()
        {
            // A fresh clock-seeded Random. The value goes through RandomSeed, so the remote side
            // is updated.
            Random kRandom = new Random();
            RandomSeed = kRandom.Next();
        }
        private int m_iRandomSeed;
        [EditPropertyAttribute(RemoteName="RandomSeed")]
        public int RandomSeed
        {
            get
            {
                return m_iRandomSeed;
            }
            set
            {
                m_iRandomSeed = value;
                UpdateRemote();
            }
        }

		public bool AddRandomSeed(int iSeedValue)
		{
			// Example: with seeds 3 and 7, adding 7 stops at the match and returns false, while
			// adding 5 creates a wrapper and returns true. An empty container always returns true.
			bool bSeedDoesntAlreadyExist = true;
			foreach (PlantSeedWrapper kWrapper in m_kSeedContainer)
			{
				bSeedDoesntAlreadyExist = (kWrapper.Seed != iSeedValue);
				if (!bSeedDoesntAlreadyExist)
					break;
			}

			if (bSeedDoesntAlreadyExist)
			{
				PlantSeedWrapper kWrapper = new PlantSeedWrapper();
				kWrapper.Seed = iSeedValue;
				// Seed is set before CreateRemote and UpdateRemote because the Seed setter does
				// not push the value itself.
				kWrapper.CreateRemote();
				kWrapper.UpdateRemote();
				m_kSeedContainer.Add(kWrapper);
			}

			return bSeedDoesntAlreadyExist;
		}

		public void RemoveRandomSeed(int iSeedValue)
		{
			// Removes only the first wrapper with that seed; an absent seed does nothing.
			foreach (PlantSeedWrapper kWrapper in m_kSeedContainer)
			{
				if (kWrapper.Seed == iSeedValue)
				{
					m_kSeedContainer.Remove(kWrapper);
					break;
				}
			}
		}

		/// <summary>
		/// Wraps one seed int so it can sit in a GenericPropertyContainer.
		/// </summary>
		public class PlantSeedWrapper : GenericPropertyContained
		{
			public PlantSeedWrapper()
			{
			}

			private int m_iSeed = 0;

			[EditPropertyAttribute(RemoteName="Seed")]
			public int Seed
			{
				get
				{
					return m_iSeed;
				}
				set
				{
					m_iSeed = value;
				}
			}
		}
	}
}
