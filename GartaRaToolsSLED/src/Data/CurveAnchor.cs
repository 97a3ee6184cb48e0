/*
 * A curve anchor made of a 2D location, a height and two control points kept on opposite sides of
 * the location. Moving the location shifts both controls with it. Setting either control re-aims
 * the other one opposite to it, keeping the other control's stored length. The 3D properties map x
 * and z to the 2D plane and y to the height.
 */
using System;
using Belief.Math3D;

using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Data
{
	public class CurveAnchor : GenericPropertyContained
	{
		private HabitatObject m_kParent;

		public CurveAnchor()
		{
			// Order matters here. NextControl is set while the previous length is still 0, so it
			// puts PreviousControl on the location. The PreviousControl assignment then stores its
			// own length and mirrors NextControl back out using the length just stored.
			m_kLocation = Vector2D.Zero;
			NextControl = new Vector2D(100, 0);
			PreviousControl = new Vector2D(-100, 0);
		}
			 
		public HabitatObject Parent
		{
			get { return m_kParent; }
			set { m_kParent = value; }
		}

		private Vector2D m_kLocation;
		[EditProperty(RemoteName="Location" )]
		public Vector2D Location
		{
			get { return m_kLocation; }
			set
			{
				// Fields are written directly, so the mirroring setters don't run. Moving from
				// (0,0) to (10,5) adds (10,5) to both controls, which leaves their offsets and
				// lengths unchanged.
				Vector2D kDelta = value - m_kLocation;
				m_kLocation = value;
				m_kNextControl = m_kNextControl + kDelta;
				m_kPreviousControl = m_kPreviousControl + kDelta;
			
				UpdateRemote();
			}
		}

		public Vector3D Location3D
		{
			get { return new Vector3D(m_kLocation.x, m_fHeight, m_kLocation.y); }
			set 
			{
				// The Location setter runs first so the controls move with it. The height is
				// stored afterwards, without its own UpdateRemote.
				Location = new Vector2D(value.x, value.z);
				m_fHeight = value.y;
			}
		}
		
		private float m_fHeight;
		public virtual float Height
		{
			get { return m_fHeight; }
			set
			{
				m_fHeight = value;
			}
		}
	
		private Vector2D m_kNextControl;
		[EditProperty(RemoteName="NextControl")]
		public Vector2D NextControl
		{
			get { return m_kNextControl; }
			set 
			{ 
				// A control placed exactly on the location is ignored, so a zero-length direction
				// is never normalized.
				if( value != m_kLocation )
				{
					m_kNextControl = value;
					// The result of Normalize is stored as this control's length, and the
					// direction is then used to place the opposite control.
					Vector2D kNextControlDir = m_kNextControl - m_kLocation;
					m_fNextControlLength = kNextControlDir.Normalize();
					m_kPreviousControl = m_kLocation + (kNextControlDir * -m_fPreviousControlLength);
					UpdateRemote();
				}
			}
		}

		public Vector3D NextControl3D
		{
			get { return new Vector3D(m_kNextControl.x, m_fHeight, m_kNextControl.y); }
			set 
			{
				// The y (height) component of the value is dropped; only x and z set the control.
				NextControl = new Vector2D( value.x, value.z ); 
			}
		}
		
		private float m_fNextControlLength;
		public float NextControlLength
		{
			get { return m_fNextControlLength; }
		}

		private Vector2D m_kPreviousControl;
		[EditProperty(RemoteName="PreviousControl")]
		public Vector2D PreviousControl
		{
			get { return m_kPreviousControl; }
			set 
			{ 
				if( value != m_kLocation )
				{
					m_kPreviousControl = value;
					Vector2D kPreviousControlDir = m_kPreviousControl - m_kLocation;
					m_fPreviousControlLength = kPreviousControlDir.Normalize();
					m_kNextControl = m_kLocation + (kPreviousControlDir * -m_fNextControlLength);
					UpdateRemote();
				}
			}
		}

		public Vector3D PreviousControl3D
		{
			get { return new Vector3D(m_kPreviousControl.x, m_fHeight, m_kPreviousControl.y); }
			set 
			{
				PreviousControl = new Vector2D( value.x, value.z ); 
 			}
		}

		private float m_fPreviousControlLength;
		public float PreviousControlLength
		{
			get { return m_fPreviousControlLength; }
		}
	}
}
