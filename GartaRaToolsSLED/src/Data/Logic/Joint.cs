using System;
using System.Collections;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for Joint.
	/// </summary>
	public class Joint : IEnumerable
	{

		public enum Dock
		{
			Left,
			Top,
			Right,
			Bottom
		}

		private		JointAcceptingEventHandler	m_JointAccepting;

		private readonly BasicNode m_owner;
		private Dock m_Dock = Dock.Right;

		private ArrayList m_listJoints = new ArrayList();

		public Joint( BasicNode owner )
		{
			m_owner = owner;
		}

		public Dock DockState
		{
			get { return m_Dock; }
			set { m_Dock = value; }
		}

		public virtual int X
		{
			get { return m_owner.X; }
		}

		public virtual int Y
		{
			// The default anchor is the middle of the owner's left edge, whatever DockState holds.
			get { return m_owner.Y+m_owner.Height/2; }
		}

		public bool CanAccept( Joint thatJoint ) 
		{
			// All subscribers share one args object, so any handler can veto by setting cancel.
			JointAcceptingEventArgs e = new JointAcceptingEventArgs( thatJoint );
			if( m_JointAccepting != null )
				m_JointAccepting(this, e);

			if( e.cancel )	return false;
			return true;
		}

		/// <summary>
		/// Links both ways: the reverse Add finds this joint already listed and returns false,
		/// which ends the recursion. Both sides must accept the link.
		/// </summary>
		public virtual bool Add( Joint thatJoint )
		{
			if( m_listJoints.Contains( thatJoint ) )
				return false;

			if( CanAccept(thatJoint) && thatJoint.CanAccept(this) )
			{
				m_listJoints.Add( thatJoint );
				thatJoint.Add( this );
				return true;
			}
			else return false;
		}

		/// <summary>
		/// Unlinks both ways; the reverse call stops on the Contains check.
		/// </summary>
		public virtual bool Remove( Joint thatJoint )
		{
			if( !m_listJoints.Contains( thatJoint ) )
				return false;

			m_listJoints.Remove( thatJoint );
			thatJoint.Remove( this );

			return true;
		}

		public virtual IEnumerator GetEnumerator()
		{
			return m_listJoints.GetEnumerator();
		}

		/// <summary>
		/// The setter replaces one side of a link only; the other joint is not updated.
		/// </summary>
		public virtual Joint this[ int index ] 
		{
			get 
			{
				return (Joint)m_listJoints[index];
			}
			set 
			{
				m_listJoints[index] = value;
			}
		}

		public int Length
		{
			get { return m_listJoints.Count;  }
		}

		public BasicNode Owner
		{
			get { return m_owner; }
		}

		#region Joint events
		public event JointAcceptingEventHandler JointAccepting
		{
			// All "smart" input/output joint classes can override these firings,
			// and perform logic according to their domain.
			// If unchecked, joints accept any connection between them if...
			//    -- other is not already connected
			//    -- thatJoint can accept me
			//    -- I can accept thatJoint
			add { m_JointAccepting += value; }
			remove { m_JointAccepting -= value; }
		}
		#endregion
	}

}
