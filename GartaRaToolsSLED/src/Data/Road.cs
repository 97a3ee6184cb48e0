/*
 * Models a road as an ordered chain of curves. Each curve sits in a RoadSegment inside the
 * Segments container, and the same curves are also kept in m_kCurves, whose order defines the
 * previous and next links. A curve's end meets the next curve's start, and RoadCurve.Update keeps
 * neighbouring control points mirrored so joins stay smooth. Fixup rebuilds m_kCurves from
 * Segments and snaps end heights to the ground, so Parent must already be set by RoadManager.
 * Adding or removing curves raises CurveAdded or CurveRemoved, and removing the last curve
 * detaches the road from its manager.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Belief.Math3D;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;
using GartaRa.Common.TypeEditors;
using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
	public class RoadEventArgs : EventArgs
	{
		private	RoadCurve	m_kCurve;
		public RoadEventArgs(RoadCurve c)
		{
			m_kCurve = c;
		}
		public RoadCurve Curve
		{
			get{ return m_kCurve; }
		}
	}
		
	public class Road : HabitatLayer
	{
		public event RoadEventHandler CurveAdded;
		public event RoadEventHandler CurveRemoved;

		public override HabitatLayer Clone()
		{
			return null;
		}

		public override HabitatType LayerType
		{
			get{ return HabitatType.ROAD; }
		}

        private	RoadManager	m_kParent = null;			
		public	RoadManager Parent {
			get	{ return m_kParent; }
            set { m_kParent = value; }
        }

		private	bool	m_bEditMode;
		[EditProperty(RemoteName="EditMode")]
		public bool EditMode
		{
            get{ return m_bEditMode; }
			set{ m_bEditMode = value; UpdateRemote(); }
		} 

		/// <summary>
		/// Assumes m_kCurves starts empty, because curves are appended without clearing, and that
		/// Parent and its World are set.
		/// </summary>
		public override void Fixup()
		{
			foreach(RoadSegment s in Segments)
			{
				RoadCurve	c = s.Curve;
				c.Parent = this;
				// Assigning each control point to itself reruns its setter, which rebuilds the
				// direction and length from the stored point and the current Start and End.
				c.StartControl	= c.StartControl;
				c.EndControl	= c.EndControl;
				// The 2D point (x, y) becomes the 3D point (x, 0, y), and GetGroundHeight fills in
				// y as the terrain height there.
				Vector3D	v	= new Vector3D(c.Start.x, 0, c.Start.y);
				Parent.World.GetGroundHeight(ref v);
				c.StartHeight	= v.y;
				v = new Vector3D(c.End.x, 0, c.End.y);
				Parent.World.GetGroundHeight(ref v);
				c.EndHeight		= v.y;
				m_kCurves.Add(c);
				if(CurveAdded != null)
					CurveAdded(this, new RoadEventArgs(c));
			}
		}

		public override void Update()
		{
            // While SuspendUpdate is set, property changes are only stored; nothing is sent and
            // the view is not redrawn.
            if (!base.SuspendUpdate)
            {
                UpdateRemote();
                MainForm.theForm.PlacementView.TeslaViewPanelSLED.Refresh();
            }
		}

        private string	m_sTextureName;
        /// <summary>
        /// Name of texture used.
        /// </summary>
		[EditProperty(RemoteName="TextureName", Editor=typeof(FileEditor))]
		public string	TextureName {
			get	{ return m_sTextureName; }
			set	
			{
				if (value != null)
				{
					// Only a path containing a separator followed later by a dot is reduced to its
					// lower-cased file stem, e.g. "C:\Tex\Asphalt.DDS" becomes "asphalt". Any
					// other value, such as "Asphalt.dds", is stored unchanged with its original
					// case. A null value is ignored and skips Update.
					string s = value.ToLower();
					int	i = s.LastIndexOfAny(new char[] { '\\', '/' });
					if (i > -1) 
					{
						int	j = s.LastIndexOf('.');
						if (j > i) 
						{
							m_sTextureName = s.Substring(i + 1, j - i - 1);
						} 
						else 
						{
							m_sTextureName = value;
						}
					} 
					else 
					{
						m_sTextureName = value; 
					}
				
					Update();
				}
			}
		}

		private	string	m_sDetailTextureName;
        /// <summary>
        /// Name of detail texture used
        /// </summary>
		[EditProperty(RemoteName="DetailTextureName", Editor=typeof(FileEditor))]
		public string	DetailTextureName {
			get	{ return m_sDetailTextureName; }
			set	
			{
				if (value != null)
				{
					// Uses the same reduction as TextureName: separator plus later dot gives the
					// lower-cased stem, otherwise the value is kept as given.
					string s = value.ToLower();
					int	i = s.LastIndexOfAny(new char[] { '\\', '/' });
					if (i > -1) 
					{
						int	j = s.LastIndexOf('.');
						if (j > i) 
						{
							m_sDetailTextureName = s.Substring(i + 1, j - i - 1);
						} 
						else 
						{
							m_sDetailTextureName = value;
						}
					} 
					else 
					{
						m_sDetailTextureName = value; 
					}
				
					Update();
				}
			}
		}

        private	float	m_fWidth;
        /// <summary>
        /// Full width of the road.
        /// </summary>
        [EditProperty(RemoteName="Width")]
		public float		Width {
            get{ return m_fWidth; }
            set
            {
                m_fWidth = value;
                Update(); 
            }
        }

        private	float	m_fTextureSize;
        /// <summary>
        /// Distance the road texture repeats over.
        /// </summary>
        [EditProperty(RemoteName="TextureSize")]
		public float		TextureSize {
            get{ return m_fTextureSize; }
            set
            {
                m_fTextureSize = value;
                Update(); 
            }
        }

		private	float	m_fDetailFadeIn;
        /// <summary>
        /// Distance from the camera at which the detail will be fully visible.
        /// </summary>
		[EditProperty(RemoteName="DetailFadeIn")]
		public float DetailFadeIn
		{
			get{ return m_fDetailFadeIn; }
			set{ m_fDetailFadeIn = value; Update(); }
		}

		private	float	m_fDetailFadeInDelta;
        /// <summary>
        /// Distance over which the detail will fade in.
        /// </summary>
        [EditProperty(RemoteName="DetailFadeInDelta")]
		public float DetailFadeInDelta
		{
			get{ return m_fDetailFadeInDelta; }
			set{ m_fDetailFadeInDelta = value; Update(); }
		}

        private float m_fDetailAlpha;
        /// <summary>
        /// Alpha amount at which the detail will reach at nearest point.
        /// </summary>
        [EditProperty(RemoteName="DetailAlpha")]
        public float DetailAlpha
        {
            get{ return m_fDetailAlpha; }
            set{ m_fDetailAlpha = value; Update(); }
        }

        private	Vector2D	m_kDetailTextureSize;
		[EditProperty(RemoteName="DetailTextureSize", Hidden=true)]
		public Vector2D DetailTextureSize
		{
			get{ return m_kDetailTextureSize; }
			set{ m_kDetailTextureSize = value; Update(); }
		}


        /// <summary>
        /// X-size of detail texture.
        /// </summary>
        [EditProperty]
		public float DetailTextureWidth
		{
			get{ return m_kDetailTextureSize.x; }
			// Only the x component changes. Update then sends the whole DetailTextureSize.
			set{ m_kDetailTextureSize.x = value; Update(); }
		}

	
		/// <summary>
		/// Y-size of detail texture.
		/// </summary>
		[EditProperty]
		public float DetailTextureHeight
		{
			get{ return m_kDetailTextureSize.y; }
			set{ m_kDetailTextureSize.y = value; Update(); }
		}

		public RoadCurve AddCurve(Vector2D kPosition)
		{
			// Continues the road from the last curve's end point and height, with the new end at
			// height 0. The road needs at least one curve, otherwise index -1 throws.
			RoadCurve	kLast = (RoadCurve)m_kCurves[m_kCurves.Count-1];
			return AddCurve(kLast.End, (float)(kLast.EndHeight), kPosition, 0);
		}
		
		public RoadCurve AddCurve(Vector2D kStart, float fStartHeight, Vector2D kEnd, float fEndHeight)
		{
            RoadSegment	s	= new RoadSegment();
			
			// The segment gets its remote counterpart and is queried before its Curve is read and
			// filled in.
			s.CreateRemote();
			s.QueryRemote();
			Segments.Add(s);
			RoadCurve	kCurve	= s.Curve;
            
			kCurve.Start	= kStart;
			kCurve.StartHeight	= fStartHeight;
            kCurve.End = kEnd;
			kCurve.EndHeight	= fEndHeight;
			// The curve has to be in m_kCurves with Parent set before GetPrevious and Update run,
			// because neighbour lookup uses the list index.
			m_kCurves.Add(kCurve);
			kCurve.Parent	= this;
			// New curves start with 100-unit control arms along the X axis.
			kCurve.StartControlLength	= 100;
			kCurve.EndControlLength		= 100;
			kCurve.EndControlDir = Vector2D.XAxis;
			kCurve.StartControlDir = Vector2D.XAxis;
			RoadCurve	kPrev	= GetPrevious(kCurve);
			// Updating the previous curve moves the new curve's start onto its end and mirrors its
			// end tangent into the new curve's start control, so the join is smooth.
			if(kPrev != null)
				kPrev.Update();
			if(CurveAdded != null)
				CurveAdded(this, new RoadEventArgs(kCurve));
			return kCurve;
		}

		public void RemoveCurve(RoadCurve kCurve)
		{			
			RoadSegment kSegment = null;
			foreach( RoadSegment k in Segments )
			{
				// The segment is matched by reference identity, not by equality.
				if ( (object)kCurve == (object)k.Curve )
				{
					kSegment = k;
					break;
				}
			}
			if ( kSegment != null )
			{
				Segments.Remove( kSegment );				
				kSegment.DestroyRemote();				
			}

			// CurveRemoved is raised even when no segment held the curve.
			if(CurveRemoved != null)
				CurveRemoved(this, new RoadEventArgs(kCurve));

			// Neighbours must be found before the curve leaves m_kCurves, because the lookup uses
			// its index.
			RoadCurve	kNext	= GetNext(kCurve);
			RoadCurve	kPrev	= GetPrevious(kCurve);
			m_kCurves.Remove(kCurve);
			// Removing B from A, B, C moves C's start onto A's end, and A.Update then re-mirrors
			// A's end tangent into C's start control. With only one neighbour, that neighbour
			// updates itself.
			if(kNext != null && kPrev != null)
			{
				kNext.Start = kPrev.End;
				kPrev.Update();
			}
			else if(kNext != null)	kNext.Update();
			else if(kPrev != null)	kPrev.Update();
			if(m_kCurves.Count == 0)
			{
				// A road with no curves left is removed from its manager and from the terrain.
				Parent.RemoveRoad(this);
			}
		}

		private GenericPropertyContainer	m_kSegments;
		[EditProperty(RemoteName="Segments", Hidden=true)]
		public GenericPropertyContainer Segments
		{
			get{ return m_kSegments; }
			set{ m_kSegments = value; }
		}

		private ArrayList	m_kCurves = new ArrayList();
        /// <summary>
        /// Gets array list of all RoadCurves on this road.
        /// </summary>
		public System.Collections.ArrayList Curves {
            // Returns the live list, so changes made by callers alter the road's curve order
            // directly.
            get	{ return m_kCurves; }
        } 
		
		public int GetIndex(RoadCurve c)
		{
			return m_kCurves.IndexOf(c);
		}

		public RoadCurve GetPrevious(RoadCurve c)
		{
			// Returns null for the first curve and for a curve that is not in the list (index -1).
			int	index	= m_kCurves.IndexOf(c);
			if(index > 0)
				return (RoadCurve)m_kCurves[index-1];
			return null;
		}

		public RoadCurve GetNext(RoadCurve c)
		{
			// Returns null for the last curve or an empty list. A curve not in a non-empty list
			// gives index -1, which passes the check and returns the first curve.
			int	index	= m_kCurves.IndexOf(c);
			if(index < m_kCurves.Count - 1)
				return (RoadCurve)m_kCurves[index+1];
			return null;
		}

		public override void FixupTemplate(){}

		public override void UnhookTemplate(){}
	}

	/// <summary>
	/// Wraps one curve so it can be stored in the generic Segments container.
	/// </summary>
	public class RoadSegment : GenericPropertyContained
	{
		private RoadCurve	m_kCurve;

		[EditProperty(RemoteName="Curve", Hidden=true)]
		public RoadCurve Curve
		{
			get{ return m_kCurve; }
			set{ m_kCurve = value; }
		}

		public RoadSegment()
		{
			m_kCurve = null;
		}
	}

	public class RoadCurve : SLEDPropertyHolder
	{		
		public RoadCurve()
		{
			// Default control arms are 100 units along the X axis, matching what AddCurve sets.
			StartControlLength = 100;
			EndControlLength = 100;
			EndControlDir = Vector2D.XAxis;
			StartControlDir = Vector2D.XAxis;
		}
		
		private Road	m_kParent;
		public Road Parent {
			get{ return m_kParent; }
			set{ m_kParent = value; }
		}

		private Vector2D m_kStart;
		[EditProperty(RemoteName="Start")]
		public Vector2D Start {
			get{ return m_kStart; }
			set{ m_kStart = value; }
		}

        private Vector2D	m_kStartControl;       
		[EditProperty(RemoteName="StartControl")]
		public Vector2D	StartControl {
            get{ return m_kStartControl; }
            // Uses the current Start, so Start must be assigned before StartControl. A control
            // point equal to Start falls back to the X axis with length 0.01, so the direction is
            // never zero.
            set
            {
                m_kStartControl = value;
                m_kStartControlDir = m_kStartControl - Start;
                if (m_kStartControlDir != Vector2D.Zero) {
                    m_fStartControlLength = m_kStartControlDir.Normalize();
                } else {
                    m_kStartControlDir = Vector2D.XAxis;
                    m_fStartControlLength = 0.01f;
                }
            }
        }

		private Vector2D	m_kStartControlDir;
		public Vector2D	StartControlDir {
            get{ return m_kStartControlDir; }
            set{ m_kStartControlDir = value; }
        }

		private	float	m_fStartControlLength;
		public float	StartControlLength {
            get{ return m_fStartControlLength; }
            set{ m_fStartControlLength = value; }
        }

        private float m_fStartHeight;
		public float	StartHeight {
            get{ return m_fStartHeight; }
            set{ m_fStartHeight = value; }
		}


        private Vector2D m_kEnd;
		[EditProperty(RemoteName="End")]
		public Vector2D	End {
            get{ return m_kEnd; }
            set{ m_kEnd = value; }
        }

        private	Vector2D	m_kEndControl;
		[EditProperty(RemoteName="EndControl")]
		public Vector2D	EndControl {
            get{ return m_kEndControl; }
            // Uses the current End, so End must be assigned before EndControl. A control point
            // equal to End gives the X axis and length 0.01.
            set
            {
                m_kEndControl = value;
                m_kEndControlDir = m_kEndControl - End;
                if (m_kEndControlDir != Vector2D.Zero) {
                    m_fEndControlLength = m_kEndControlDir.Normalize();
                } else {
                    m_kEndControlDir = Vector2D.XAxis;
                    m_fEndControlLength = 0.01f;
                }
            }
		}

		private Vector2D	m_kEndControlDir;
		public Vector2D	EndControlDir {
            get{ return m_kEndControlDir; }
            set{ m_kEndControlDir = value; }
        }
		
		private	float	m_fEndControlLength;
		public float	EndControlLength {
            get{ return m_fEndControlLength; }
            set{ m_fEndControlLength = value; }
        }

		private float	m_fEndHeight;
		public float EndHeight 
		{
			get{ return m_fEndHeight; }
			set{ m_fEndHeight = value; }
		}

		public void Update()
		{
			// Rebuilds both control points from their direction and length, so directly set
			// direction and length values take effect here.
			m_kStartControl = Start + StartControlDir * StartControlLength;
			m_kEndControl = End + EndControlDir * EndControlLength;
			// Without a parent road, only the local control points are recomputed.
			if(Parent == null) return;
				
				UpdateRemote();

				RoadCurve	n = Parent.GetNext(this);
				if(n != null)
				{
					n.Start = End;
					// The neighbour's start control is placed on the opposite side of the joint,
					// keeping the tangents collinear. For example, End (10,0), EndControlDir (1,0)
					// and a neighbour start length of 100 give (-90,0), 100 units back, with
					// direction (-1,0).
					n.StartControl = End + EndControlDir * (-n.StartControlLength);
					// Neighbours get only UpdateRemote, not Update, so changes spread one curve
					// each way and never recurse along the chain.
					n.UpdateRemote();
				}

				RoadCurve	p = Parent.GetPrevious(this);
				if(p != null)
				{
					p.End = Start;
					p.EndControl = Start + StartControlDir * (-p.EndControlLength);
					p.UpdateRemote();
				}
		}
	}
}
