using System;
using System.Xml;
using System.Collections;
using System.ComponentModel;
using Belief.Math3D;
using GartaRa.Common.Collections;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// I've needed this so often lately, that it should be 
	/// subclassed off of GameObject for easier use.
	/// 
	/// This handles things like the MiscMarkers, etc.
	/// </summary>
	public class LinkableGameObject : GameObject
	{		
		/// <summary>
		/// One line group is shared by every linkable object in the same world, keyed by the world,
		/// so all link curves land in a single group per world.
		/// </summary>
		static Hashtable ms_kLineGroupHash = new Hashtable();

		/// <summary>
		/// The GameLine to show the link
		/// </summary>
		GameLineGroup	m_kLineGroup;
		LinkableGameObject	m_kNext;
		LinkableGameObject	m_kPrevious;
		GameBezierCurve	m_kLine;		
		string m_sLinkingTrait = string.Empty;
		/// <summary>
		/// Setup for unserializing
		/// </summary>
		string			m_kNextString;
		string			m_kPreviousString;
		float			m_fVelocity = 25;


		//
		// Constructor
		//
		public LinkableGameObject(GameWorld kWorld, string sLinkingTrait) : 
				base(kWorld)
		{
			m_kNext = null;
			m_kPrevious = null;

			m_sLinkingTrait = sLinkingTrait;

			//
			// We want one line group for all LinkableGameObjects
			//
			if (ms_kLineGroupHash[World ] == null)
			{
				// The first linkable object built in a world creates that world's group; later
				// ones reuse it.
				GameLineGroup kGroup = World.CreateLineGroup(); 
				ms_kLineGroupHash.Add(World, kGroup);
			}
			m_kLineGroup = (GameLineGroup) ms_kLineGroupHash[ World ];
		}
		/// <summary>
		/// Splices this node out of its chain: the previous node is pointed at our next, then both
		/// of our links are cleared, which also clears the back links on the neighbours.
		/// </summary>
		public void Cleanup()
		{
			//
			// Reset the previous node
			//
			if (m_kPrevious != null)
			{
				m_kPrevious.Next = Next;
			}

			Previous = null;
			Next = null;
		}
		
		//
		// Properties
		//
		public string LinkingTrait
		{
			get { return m_sLinkingTrait; }
			set { m_sLinkingTrait = value; }
		}

		[EditProperty(RemoteName = "Hidden", Hidden = true)]
		public override bool Hidden
		{
			get
			{
				return base.Hidden;
			}
			set
			{
				base.Hidden = value;

				// Showing the object builds the curve to the next object only if none exists;
				// hiding it destroys the curve. No curve is built when there is no next object.
				if (!value)
				{
					//
					// Create a line to next object
					//
					if (m_kLine == null && m_kNext != null)
					{
						m_kLine = new GameBezierCurve(m_kLineGroup);
						// The curve runs red at this end and green at the next object's end, so
						// the colours show the chain's direction.
						m_kLine.StartColor = new Color4(255, 0, 0, 255);

						m_kLine.Start = Position;
						Vector3D kStart = this.Rotation.ZVector;
						kStart.Normalize();
						m_kLine.StartDirection = kStart;
						m_kLine.StartVelocity = this.Velocity;
						
						m_kLine.EndColor = new Color4(0, 255, 0, 255);
						m_kLine.End = m_kNext.Position;
						Vector3D kEnd = m_kNext.Rotation.ZVector;
						kEnd.Normalize();
						m_kLine.EndDirection = kEnd;
						m_kLine.EndVelocity = m_kNext.Velocity;
						m_kLine.Update(true);
					}
				}
				else // value == true
				{
					//
					// Delete the line
					//
					if (m_kLine != null)
					{
						m_kLine.CleanUp(true);
						m_kLine = null;
					}
				}
			}
		}
		//
		// Properties
		//
		public LinkableGameObject Next
		{
			get { return m_kNext; }
			set 
			{ 
				// Setting the same value again or setting the object to itself does nothing, which
				// also stops the two setters from calling each other forever.
				if (value != this && m_kNext != value)
				{
					LinkableGameObject old = m_kNext;
					m_kNext = value;
					// Only unlink the old next if it still points back at us, so a node already
					// taken over by another chain is left alone.
					if (old != null && old.Previous == this)
					{
						old.Previous = null;
					}
					
					if (m_kNext != null)
					{
						//
						// Hook up symmetrically.
						//
						if (m_kNext.Previous != this)
						{
							m_kNext.Previous = this;
						}

						//
						// Create/set the line to the next object
						//
						if (m_kLine == null)
						{
							m_kLine = new GameBezierCurve(m_kLineGroup);
							m_kLine.StartColor = new Color4(255, 0, 0, 255); 
							m_kLine.EndColor = new Color4(0, 255, 0, 255);
						}
						// The curve leaves this object along its Z axis and arrives along the next
						// object's Z axis, with each end's velocity as its tangent strength.
						m_kLine.Start = Position;
						Vector3D kStart = this.Rotation.ZVector;
						kStart.Normalize();
						m_kLine.StartDirection = kStart;
						m_kLine.End = m_kNext.Position;
						Vector3D kEnd = m_kNext.Rotation.ZVector;
						kEnd.Normalize();
						m_kLine.EndDirection = kEnd;

						m_kLine.StartVelocity = Velocity;
						m_kLine.EndVelocity = m_kNext.Velocity;

						m_kLine.Update(true);
					}
					else
					{
						//
						// The next was supposed to be set to NULL
						//		so, remove the line
						//
						if (m_kLine != null)
						{
							m_kLine.CleanUp(true);
							m_kLine = null;
						}
						
					} // end if... else... m_kNext != null

				} // end if... m_kNext != value
			}
		}
		public LinkableGameObject Previous
		{
			get { return m_kPrevious; }
			set 
			{ 

				// Mirrors the Next setter; only Next owns and draws the curve, so this setter just
				// keeps both links in step.
				if (value != this && m_kPrevious != value)
				{
					LinkableGameObject old = m_kPrevious;
					m_kPrevious = value;
					if (old != null && old.Next == this)
						old.Next = null;

					if (m_kPrevious != null)
						if (m_kPrevious.Next != this)
							m_kPrevious.Next = this;
				}
			}
		}

		/// <summary>
		/// The curve from this object to its next one; null when there is no next object or the
		/// object is hidden.
		/// </summary>
		public GameBezierCurve Line
		{
			get { return m_kLine; }
		}

		//
		// Velocity
		//
		[EditProperty]
		[DefaultValue(25f)]
		public float Velocity
		{
			get
			{
				return m_fVelocity;
			}
			set 
			{
 				// Velocity shapes two curves: the start of our own and the end of the curve that
 				// arrives from the previous object.
 				m_fVelocity = value;
				if (m_kLine != null)
				{
					m_kLine.StartVelocity = value;
					m_kLine.Update(true);
				}

				if (m_kPrevious != null && m_kPrevious.Line != null)
				{
					LinkableGameObject kTemp = m_kPrevious;
                    kTemp.Line.EndVelocity = value;
					kTemp.Line.Update(true);
				}
			}
		}

		//
		// Methods
		//
		public override void Update()
		{
			//
			// Update our connecting lines.
			//
			if (!this.Hidden)
			{
				if (m_kNext != null && m_kLine != null)
				{
					m_kLine.Start = Position;
					Vector3D kStart = this.Rotation.ZVector;
					kStart.Normalize();
					m_kLine.StartDirection = kStart;
					m_kLine.StartVelocity = Velocity;
					m_kLine.End = m_kNext.Position;
					Vector3D kEnd = m_kNext.Rotation.ZVector;
					kEnd.Normalize();
					m_kLine.EndDirection = kEnd;
					m_kLine.EndVelocity = m_kNext.Velocity;
					m_kLine.Update(true);
				}
				
				// The curve from the previous object ends at this object, so it must be rebuilt
				// when this object moves or turns.
				if (m_kPrevious != null)
				{
                    LinkableGameObject kTemp = m_kPrevious;
					if (kTemp.Line != null)
					{
						kTemp.Line.Start = kTemp.Position;
						Vector3D kStart = kTemp.Rotation.ZVector;
						kStart.Normalize();
						kTemp.Line.StartDirection = kStart;
						kTemp.Line.StartVelocity = kTemp.Velocity;
						
						kTemp.Line.End = Position;
						Vector3D kEnd = Rotation.ZVector;
						kEnd.Normalize();
						kTemp.Line.EndDirection = kEnd;
						kTemp.Line.EndVelocity = Velocity;

						kTemp.Line.Update(true);
					}
					
				}
			}

			//
			// Call base
			//
			base.Update();
		}

		/// <summary>
		/// Fills the list from the head of the chain through to the tail. Returns true when the
		/// chain is a loop, in which case the list starts at the node before this one and holds
		/// each node once. An unlinked object gives a list of one.
		/// </summary>
		public bool GetChain(out ArrayList kList)
		{
			kList = new ArrayList();
			
			//
			// Go to start of the chain
			//

			LinkableGameObject kStart = this;
			bool bLoop = false;
			while (kStart.Previous != null)
			{
				kStart = kStart.Previous;
				if (kStart == this)
				{
					bLoop = true;
					break;
				}
			}
            
			////
			//// Build the list
			////
			LinkableGameObject kTemp = kStart.Next;
			kList.Add(kStart);
			// Stopping at kStart ends the walk on a loop, which would otherwise never reach null.
			while (kTemp != null && kTemp != kStart) // last condition: if chain loops
			{
				kList.Add(kTemp);
				kTemp = kTemp.Next;
			}


			return bLoop;
		}

		public override void Serialize(XmlNode kParent)
		{
			base.Serialize (kParent);


			//
			// DataLabel.NextObject
			//
			if (Next != null)
			{
				// Links are saved by object name, so names must be unique within the world for the
				// chain to load back.
				XmlHelper.SafeReplaceValue(kParent, DataLabel.NextObject, Next.Name);
			}
			else
			{
				//
				// If no next object then we should not serialize the value
				//
				XmlHelper.SafeRemoveChild(kParent, DataLabel.NextObject);
			}
            
			//
			// DataLabel.PreviousObject
			//
			if (Previous != null)
			{
				XmlHelper.SafeReplaceValue(kParent, DataLabel.PreviousObject, Previous.Name);
			}
			else
			{
				//
				// If no previous object then we should not serialize the value
				//
				XmlHelper.SafeRemoveChild(kParent, DataLabel.PreviousObject);
			}

	
			//
			// DataLabel.Velocity
			//
			XmlHelper.SafeReplaceValue(kParent, DataLabel.Velocity, Velocity);



			//
			// Now reorder
			//
			ReorderDataNodes(kParent);
		}
		private void ReorderDataNodes(XmlNode kParent)
		{
			StringCollection kOrder = new StringCollection();

			kOrder.Add(DataLabel.Name);
			kOrder.Add(DataLabel.Type);
			kOrder.Add(DataLabel.ParentObject);
			kOrder.Add(DataLabel.Transform);
			kOrder.Add(DataLabel.Team);
			kOrder.Add(DataLabel.NextObject);
			kOrder.Add(DataLabel.PreviousObject);
			kOrder.Add(DataLabel.Velocity);
			kOrder.Add(DataLabel.Important);
			kOrder.Add(DataLabel.CustomProperties);

			XmlHelper.RearrangeChildren(kParent, kOrder);
		}
		public override void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			// The linked objects may not exist yet, so only their names are kept here; FixupObject
			// resolves them once every object is built.
			base.Unserialize (kParent, depot);

			//
			// The problem is that we need all of the GameObjects to be constructed before
			//	we can properly get the Next and Previous objects.  This will be done in the 
			//	FixupObject(...) method
			//
			m_kNextString = XmlHelper.GetTextValue(kParent, "NextObject", null);
			m_kPreviousString = XmlHelper.GetTextValue(kParent, "PreviousObject", null);

			
			
			//
			// DataLabel.Velocity
			//
			Velocity = XmlHelper.GetFloatValue(kParent, DataLabel.Velocity, Velocity);

		}

		/// <summary>
		/// Runs after all objects are loaded. Setting Next also sets the matching Previous, so a
		/// node whose neighbour saved both links is linked once, not twice.
		/// </summary>
		public override void FixupObject(SLEDDoc doc, ObjectDepot depot)
		{
			base.FixupObject (doc, depot);

			if (m_kNextString != null)
			{
				// The cast throws if the named object is not a LinkableGameObject.
				Next = (LinkableGameObject) World.GetObject(m_kNextString);
			}

			if (m_kPreviousString != null)
			{
				Previous = (LinkableGameObject) World.GetObject(m_kPreviousString);
			}
		}
	}
}
