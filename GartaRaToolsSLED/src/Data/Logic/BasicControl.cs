/*
 * Defines the abstract base for the controls of the logic editor, plus a typed list to hold them.
 * Subclasses supply hit testing, moving, activation, painting and the control that selection
 * passes to. The base keeps the hovering and selected flags and calls an overridable hook after
 * each is set. It also keeps the manager given to its constructor. The list's Remove overloads
 * quietly ignore an out-of-range index or an item it does not hold.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Base class for the controls drawn in the logic editor.
	/// </summary>
	public abstract class BasicControl
	{
		bool m_bHovering;

		bool m_bSelected;

		ControlManager m_Manager;

		/// <summary>
		/// A nonzero result means the point hits the control. ConnectorControl returns 1 inside its
		/// box and 0 outside it.
		/// </summary>
		public abstract int GetPointProximity( Point point );

		public abstract void OnMove( int dX, int dY );

		public abstract void OnActivate();

		public abstract void OnPaint( PaintEventArgs e );

		/// <summary>
		/// ConnectorControl returns its owning NodeControl here, so selecting a connector selects
		/// its node.
		/// </summary>
		public abstract BasicControl GetParentSelectableControl();

		public BasicControl( ControlManager manager )
		{
			m_Manager = manager;
		}

		///
		/// Notifications for changes of state
		///

		protected virtual void OnHoveringChanged( bool bHovering )
		{
		}

		protected virtual void OnSelectedChanged( bool bSelected )
		{
		}

		///
		/// Properties
		///

		public bool Hovering
		{
			set
			{
				// The hook runs on every set, even when the new value equals the old one.
				m_bHovering = value;
				OnHoveringChanged( m_bHovering );
			}
			get
			{
				return m_bHovering;
			}
		}

		public bool Selected
		{
			set
			{
				m_bSelected = value;
				OnSelectedChanged( m_bSelected );
			}
			get
			{
				return m_bSelected;
			}
		}

		protected ControlManager Manager
		{
			get{ return m_Manager; }
		}
	}

	public class BasicControlCollection : System.Collections.CollectionBase
	{
		public BasicControl this[ int index ]
		{
			get { return (BasicControl)List[index]; }
			set { List[index] = value; }
		}

		public void Add( BasicControl item )
		{
			List.Add( item );
		}

		public bool Contains( BasicControl item )
		{
			return List.Contains( item );
		}

		public void Remove( int index )
		{
			// An out-of-range index does nothing rather than reaching RemoveAt, which would throw.
			if( index >= 0 && index < Count )
			{	
				List.RemoveAt( index );
			}
		}

		public void Remove( BasicControl item )
		{
			// An absent item is skipped without calling the list's Remove.
			if( List.Contains( item ) )
			{
				List.Remove( item );
			}
		}
	}
}
