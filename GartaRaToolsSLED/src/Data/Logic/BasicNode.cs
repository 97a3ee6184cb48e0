namespace GartaRa.Tools.SLED.Data.Logic
{
	using System;
	using Tools.SLED.Diagnostics;
	using Tools.SLED.Controls;
	using System.Collections;
	using System.Xml;
	using System.Drawing;
	using System.Windows.Forms;
	using GartaRa.Common.Utils;
	using GartaRa.Common.Controls;
	using GartaRa.Common.Collections;


	/// <summary>
	/// Abstract class that provides base functionality
	/// between DecisionNode and ActionSetNode
	/// </summary>
	public abstract class BasicNode
	{
		private Point			m_Position = new Point( );
		private Size			m_Size = new Size( );
		private SequenceStates	m_eSequenceState = SequenceStates.NotInSequence;
		private CutawayStates	m_eCutawayState = CutawayStates.NotInCutaway;
		public enum CutawayStates { NotInCutaway = 0, ValidCutaway, InvalidCutaway, WrappedCutaway };
		public enum SequenceStates {NotInSequence=0, ValidSequence, InvalidSequence, WrappedSequence };

		public abstract string GetToolTip();

		protected NodeErrorCollection	m_kErrors = new NodeErrorCollection();

		public string			ErrorMsg = string.Empty;
		protected bool			m_bError = false;
		/// <summary>
		/// Check validity of this node. Will be overridden in
		/// all derived classes but should always be called.
		/// </summary>
		/// <returns></returns>
		public virtual bool Validate( )
		{
			// Make sure we remove all error first
			m_kErrors.Clear();
			// The flag and message are cleared together with the error list so that derived
			// Validate overrides can append to a clean state after calling this base method.
			m_bError = false;
			ErrorMsg = string.Empty;

			if(SequenceState == SequenceStates.InvalidSequence)
			{
				NodeError error = new NodeError( );


				error.Node	=		this;
				error.Severity =	Diagnostics.Error.SeverityType.B_Critical;
				error.Message =		"Invalid Sequence State." +
					" Make sure you match a open sequence with a close sequence node.";
				ErrorMsg +=			(error.Message) + "\n";
				m_bError =			true;
				m_kErrors.Add( error );
			}
			else if(SequenceState == SequenceStates.WrappedSequence)
			{
				NodeError error = new NodeError( );


				error.Node	=		this;
				error.Severity =	Diagnostics.Error.SeverityType.B_Critical;
				error.Message =		"Wrapped Sequence State." +
					" Cannot have a sequence within a sequence";
				ErrorMsg +=			(error.Message) + "\n";
				m_bError =			true;
				m_kErrors.Add( error );
			}

			// LOGIC FOR CUTAWAYS!!!!
			if(CutawayState == CutawayStates.InvalidCutaway)
			{
				NodeError error = new NodeError( );


				error.Node		=	this;
				error.Severity	=	Diagnostics.Error.SeverityType.B_Critical;
				error.Message	=	"Invalid Cutway State." +
					" Make sure you match a start cutaway statement with a separate end cutway statement.";
				ErrorMsg		+=	( error.Message ) + "\n";
				m_bError		=	true;
				m_kErrors.Add( error );
			}
			else if(CutawayState == CutawayStates.WrappedCutaway)
			{
				NodeError error = new NodeError( );

				error.Node		=	this;
				error.Severity	=	Diagnostics.Error.SeverityType.B_Critical;
				error.Message	=	"Wrapped Cutway State." +
					" Cannot have a cutaway within a cutaway.";
				ErrorMsg		+=	( error.Message ) + "\n";
				m_bError		=	true;
				m_kErrors.Add( error );
			}

			// Returns true only when neither a sequence error nor a cutaway error was added above.
			return !m_bError;
		}

		/// <summary>
		/// Return collection of errors. Used to display in error window
		/// </summary>
		public NodeErrorCollection Errors
		{
			get{ return m_kErrors; }
		}
		public bool Error
		{
			set{ m_bError = value; }
			get{ return m_bError; }
		}

        public bool IsCutawayStartNode()
        {
            return this is ActionSetNode && ((ActionSetNode)this).IsCutawayStart();
        }

        public bool IsCutawayEndNode()
        {
            return this is ActionSetNode && ((ActionSetNode)this).IsCutawayEnd();
        }

		public bool HasChildren()
		{
			// Returns true at the first connected input; an output joint with no links does not
			// count as a child.
			foreach(OutputJoint oj in Outputs)
			{
				foreach(InputJoint ij in oj)
				{
					// Probably a better way to do this
					return true;
				}
			}
			return false;
		}
		private string	m_sName = "unnamed";

		[EditProperty]
		public string	Name
		{
			set{ m_sName = value; }
			get{ return m_sName; }
		}
		public Point		Position
		{
			set{ m_Position = value; }
			get{ return m_Position; }
		}
		public int X
		{
			set{ m_Position.X = value; }
			get{ return m_Position.X; }
		}
		public int Y
		{
			set{ m_Position.Y = value; }
			get{ return m_Position.Y; }
		}
		public int MaxX
		{
			get{ return m_Position.X + m_Size.Width; }
		}
		public int MaxY
		{
			get{ return m_Position.Y + m_Size.Height; }
		}	
		public int MidX
		{
			// The box centre: for X=100, Width=200 this gives 200.
			get{ return m_Position.X + (m_Size.Width / 2); }
		}
		public int MidY
		{
			get{ return m_Position.Y + (m_Size.Height / 2); }
		}
		public  Size Size
		{
			set{ m_Size = value; }
			get{ return m_Size; }
		}
		public int Width
		{
			set{ m_Size.Width = value; }
			get{ return m_Size.Width; }
		}
		public int Height
		{
			set{ m_Size.Height = value; }
			get{ return m_Size.Height; }
		}
		public Rectangle Rectangle
		{
			get{ return Rectangle.FromLTRB( m_Position.X, m_Position.Y, m_Position.X + m_Size.Width, m_Position.Y + m_Size.Height ); }
		}

		protected Color		m_PrimaryColor = Color.Empty;
		protected Color		m_HoverColor = Color.Empty;
		protected Color		m_FillColor = Color.Empty;
		protected Brush		m_FillBrush = null;
		protected Color		m_OutlineColor = Color.Empty;
		protected int		m_OutlineWidth = 1;
		protected Pen		m_OutlinePen = null;

		public Color PrimaryColor
		{
			set
			{
				float h = value.GetHue();
				float s = value.GetSaturation();
				float b = value.GetBrightness();

				// Only the hue of the given colour is kept; the fill is always a pale tint
				// (saturation 0.05, brightness 0.95) and hover a slightly stronger one.
				m_PrimaryColor = ColorUtil.ColorFromHSB(h, 0.05f, 0.95f );
				m_HoverColor = ColorUtil.ColorFromHSB(h, 0.15f, 0.9f );
			}
			get{ return m_PrimaryColor; }
		}

		private InputJoint		m_InputJoint = null;
		private JointCollection m_OutputJoints = new JointCollection( );

		public InputJoint Input
		{
			get{ return m_InputJoint; }
		}
		public JointCollection Outputs
		{
			get{ return m_OutputJoints; }
		}

		public BasicNode( )
		{
			m_InputJoint = new InputJoint( this );

			// The derived constructor runs after this one, so its PrimaryColor overrides this
			// default.
			PrimaryColor = Color.FromArgb( 255, 255, 0 );
		}

		bool m_bVerboseDebug = false;

		[EditProperty]
		public bool VerboseDebug
		{
			set { m_bVerboseDebug = value; }
			get { return m_bVerboseDebug; }
		}

		public SequenceStates SequenceState
		{
			set { m_eSequenceState = value; }
			get { return m_eSequenceState; }
		}

		public CutawayStates CutawayState 
		{ 
			set { m_eCutawayState = value; }
			get { return m_eCutawayState; } 
		}

		/// <summary>
		/// Walks the graph from this node and works out the sequence depth of each node.
		/// </summary>
		/// <param name="iVal">base value</param>
		/// <param name="kParentStartNode">Optional!!!!!</param>
		/// <returns></returns>
		public int DetermineSequenceDepthFromEnd( int iVal, SequenceStartNode kParentStartNode )
		{
			// Make sure, if we have multiple connections, that we only
			// follow one to completion...
			if(SequenceDepth > -1000)
				return 0;

			// The guard above returns unless SequenceDepth has been preset below -1000, so callers
			// must reset every node to such a sentinel before a walk; a node reached twice through
			// different parents is only walked the first time.
			SequenceDepth = iVal;

			// Start nodes increment the iVal
			if(this is SequenceStartNode)
			{
				if(!HasChildren())
					SequenceDepth = -1; 
				else
				{
					SequenceDepth += 1;
					// From here down, kParentStartNode is this node, so every descendant records
					// it as its opener and an end node at depth 1 can mark it Closed.
					kParentStartNode = (SequenceStartNode)this;
				}
			}
				// End nodes decrement it
			else if(this is SequenceEndNode
				&& SequenceDepth == 1
				&& kParentStartNode != null)
			{
				// Check to see if we've closed up the original SequenceStart node
				// But, hey, we don't care if it's WrappedSequence...
				kParentStartNode.Closed = true;
			}
				// Otherwise it's a problem, or orphaned end node
			else if(this is SequenceEndNode
				&& SequenceDepth == 0)
			{
				// This is a problem...set it
				SequenceDepth = -1;
			}

			// Conditional nodes will branch us so we need to "remember"
			// the sequence starter node.
			m_kSequenceStartNode = kParentStartNode;

			if(this is BranchingConditionalNode
				&& kParentStartNode != null)
			{
				((BranchingConditionalNode)this).CloneStartSequenceNode( kParentStartNode );
			}

			// Keep going...
			int iFalseCount = 0;
			foreach(OutputJoint oj in Outputs)
			{
				foreach(InputJoint ij in oj)
				{
					// Conditional nodes will branch us so we need to "remember"
					// the sequence starter node.
					if(kParentStartNode != null
						&& this is BranchingConditionalNode
						&& iFalseCount == 1)
						kParentStartNode = ((BranchingConditionalNode)this).SequenceStartClone;


					if(this is SequenceEndNode && SequenceDepth == 1)
					{
						// A matching end at depth 1 passes 0 downward, so nodes after the close
						// are outside the sequence.
						ij.Owner.DetermineSequenceDepthFromEnd( SequenceDepth - 1, kParentStartNode );
					}
					else if(this is SequenceEndNode && SequenceDepth == -1)
					{
						// An orphaned end (set to -1 above) passes on the depth it arrived with,
						// so children are not pushed negative as well.
						ij.Owner.DetermineSequenceDepthFromEnd( iVal, kParentStartNode );
					}
					else
					{
						ij.Owner.DetermineSequenceDepthFromEnd( SequenceDepth, kParentStartNode );
					}
					iFalseCount++;
				}
			}

			// Repurcussions on the way back up
			if(SequenceDepth > 0)
				SequenceDepth -= ( Outputs.Count - 1 );

			return SequenceDepth;
		}

		int m_iSequenceDepth = 0;
		[EditProperty]
		public int SequenceDepth
		{
			set{ m_iSequenceDepth = value; }
			get{ return m_iSequenceDepth; }
		}

		int m_iCutawayDepth = 0;
		public int CutawayDepth
		{
			set { m_iCutawayDepth = value; }
			get { return m_iCutawayDepth; }
		}

		/// <summary>
		/// We just go back down the tree from the root to check the state
		/// </summary>
		public virtual void DetermineSequenceState( )
		{
			// Logic etc
			if(SequenceDepth > 1)
				SetPrioritySequenceState( SequenceStates.WrappedSequence );
			else if(SequenceDepth == 1
				&& m_kSequenceStartNode != null
				&& m_kSequenceStartNode.Closed == true)
				SetPrioritySequenceState( SequenceStates.ValidSequence );
			else if(SequenceDepth == 1
				&& m_kSequenceStartNode != null
				&& m_kSequenceStartNode.Closed == false)
				SetPrioritySequenceState( SequenceStates.InvalidSequence );
			else if(SequenceDepth == 1
				&& m_kSequenceStartNode == null)
				SetPrioritySequenceState( SequenceStates.InvalidSequence );
			else if(SequenceDepth < 0)
				SetPrioritySequenceState( SequenceStates.InvalidSequence );

			foreach(OutputJoint oj in Outputs)
			{
				foreach(InputJoint ij in oj)
				{
					// A node with several parents is visited once per parent.
					// SetPrioritySequenceState keeps the worst state seen, so repeated visits
					// cannot turn an invalid node back into a valid one.
					ij.Owner.DetermineSequenceState( );
				}
			}
		}

		public int DetermineCutawayDepthFromEnd( int iVal, ActionSetNode kParentCutawayStart )
		{
			// Make sure, if we have multiple connections, that we only
			// follow one to completion...
			if(CutawayDepth > -1000)
				return 0;

			// The same sentinel rule as the sequence walk applies here: CutawayDepth must be
			// preset below -1000, or the walk returns 0 at once.
			CutawayDepth = iVal;

			// Start nodes increment the iVal
			if(IsCutawayStartNode())
			{
				if(!HasChildren())
					CutawayDepth = -1; 
				else
				{
					CutawayDepth += 1;
					// Cutaway openers are ActionSetNodes holding a "Start/End Cutaway" action with
					// state "Start", not a dedicated node type.
					kParentCutawayStart = (ActionSetNode)this;
				}
			}
				// End nodes decrement it
			else if(IsCutawayEndNode()
				&& CutawayDepth == 1
				&& kParentCutawayStart != null)
			{
				// Check to see if we've closed up the original CutawayStart node
				// But, hey, we don't care if it's WrappedCutaway...
				kParentCutawayStart.CutawayClosed = true;
			}
				// Otherwise it's a problem, or orphaned end node
			else if(this.IsCutawayEndNode()
				&& CutawayDepth == 0)
			{
				// This is a problem...
				CutawayDepth = -1;
			}

			// Conditional nodes will branch us so we need to "remember"
			// the sequence starter node.
			m_kCutawayStartNode = kParentCutawayStart;

			if(this is BranchingConditionalNode
				&& kParentCutawayStart != null)
			{
				((BranchingConditionalNode)this).CloneStartCutawayNode( kParentCutawayStart );
			}

			// Keep going...
			int iFalseCount = 0;
			foreach(OutputJoint oj in Outputs)
			{
				foreach(InputJoint ij in oj)
				{
					// Conditional nodes will branch us so we need to "remember"
					// the cutaway starter node.
					if(kParentCutawayStart != null
						&& this is BranchingConditionalNode
						&& iFalseCount == 1)
						kParentCutawayStart = ((BranchingConditionalNode)this).CutawayStartClone;


					if(IsCutawayEndNode() && CutawayDepth == 1)
					{
						ij.Owner.DetermineCutawayDepthFromEnd( CutawayDepth - 1, kParentCutawayStart );
					}
					else if(IsCutawayEndNode() && CutawayDepth == -1)
					{
						ij.Owner.DetermineCutawayDepthFromEnd( iVal, kParentCutawayStart );
					}
					else
					{
						ij.Owner.DetermineCutawayDepthFromEnd( CutawayDepth, kParentCutawayStart );
					}
					iFalseCount++;
				}
			}

			// Repurcussions on the way back up
			if(CutawayDepth > 0)
				CutawayDepth -= ( Outputs.Count - 1 );

			return CutawayDepth;
		}
		public virtual void DetermineCutawayState( )
		{
			// Logic etc
			if(CutawayDepth > 1)
				CutawayState = CutawayStates.WrappedCutaway;
			else if(CutawayDepth == 1
				&& m_kCutawayStartNode != null
				&& m_kCutawayStartNode.CutawayClosed == true)
				CutawayState = CutawayStates.ValidCutaway;
			else if(CutawayDepth == 1
				&& m_kCutawayStartNode != null
				&& m_kCutawayStartNode.CutawayClosed == false)
				CutawayState = CutawayStates.InvalidCutaway;
			else if(CutawayDepth == 1
				&& m_kCutawayStartNode == null)
				CutawayState = CutawayStates.InvalidCutaway;
			else if(CutawayDepth < 0)
				CutawayState = CutawayStates.InvalidCutaway;

			foreach(OutputJoint oj in Outputs)
			{
				foreach(InputJoint ij in oj)
				{
					ij.Owner.DetermineCutawayState( );
				}
			}
		}

		/// <summary>
		/// Assign various priorities for various states. The most invalid,
		/// should be the highest. After that, move on to ValidSequence
		/// </summary>
		/// <param name="state"></param>
		protected virtual void SetPrioritySequenceState( SequenceStates state )
		{
			// Invalid and Wrapped always overwrite the current state. Valid only replaces
			// NotInSequence, and any other value is set only while the state is still
			// NotInSequence.
			if(state == SequenceStates.InvalidSequence)
				SequenceState = state;
			else if( state == SequenceStates.WrappedSequence)
				SequenceState = state;
			else if( state == SequenceStates.ValidSequence
				&& SequenceState != SequenceStates.InvalidSequence
				&& SequenceState != SequenceStates.WrappedSequence)
				SequenceState = state;
			else if(SequenceState != SequenceStates.InvalidSequence
				&& SequenceState != SequenceStates.WrappedSequence
				&& SequenceState != SequenceStates.ValidSequence)
				SequenceState = state;
		}

		//Reference to Sequence start
		SequenceStartNode	m_kSequenceStartNode = null;
		ActionSetNode		m_kCutawayStartNode = null;

		/// <summary>
		/// Create new output joint and add it to the collection
		/// </summary>
		/// <returns></returns>
		protected OutputJoint AddNewOutputJoint( )
		{
			OutputJoint kJoint = new OutputJoint( this );

			kJoint.Index = m_OutputJoints.Count;
			m_OutputJoints.Add( kJoint );

			return kJoint;
		}

		/// <summary>
		/// Override and return a new dialog specific to the derived node type
		/// </summary>
		/// <returns></returns>
		public virtual Form GetDialog( )
		{
			return null;
		}

		public virtual void PostDialogProcessing()
		{
		}

		public virtual void CreateHandles( ControlManager cm )
		{
		}

		/// <summary>
		/// BasicNodes references various ITraitHolder Objects with a string name
		/// So, any reference to the ITraitHolder name will be destroyed. Used when
		/// en ITraitHolder is removed, or a new one is genned in its place.
		/// </summary>
		/// <param name="th"></param>
		public virtual void RemoveReferencesTo( ITraitHolder th )
		{
		}
		public virtual void ReplaceReferencesTo( ITraitHolder primary, ITraitHolder newcomer )
		{
		}

		protected void DeterminePaintColors( bool bSelected, bool bHovering )
		{
			// Hovering wins over the cutaway tint, and an error replaces the fill with the
			// highlight brush whatever is chosen here.
			if(bHovering)
				m_FillColor = m_HoverColor;
			else if (CutawayState == CutawayStates.ValidCutaway)
				m_FillColor = GartaRa.Common.Utils.ColorUtil.ColorFromHSB(m_PrimaryColor.GetHue(), 0.3f, 0.75f);
			else
				m_FillColor = m_PrimaryColor;

			if(bSelected)
			{
				m_OutlineColor = Color.Green;
				m_OutlineWidth = 2;
			}
			else
			{
				m_OutlineColor = Color.DarkGray;
				m_OutlineWidth = 1;
			}
			if(m_bError)
			{
				m_OutlineColor = Color.Red;
				m_OutlineWidth = 2;
				// A new brush and pen are created on every paint and are never disposed here.
				m_FillBrush = SystemBrushes.Highlight;
			}
			else
				m_FillBrush = new SolidBrush( m_FillColor );

			m_OutlinePen = new Pen( m_OutlineColor );
			m_OutlinePen.Width = m_OutlineWidth;
		}

		public virtual void OnPaint( PaintEventArgs e, bool bSelected, bool bHovering )
		{
			DeterminePaintColors( bSelected, bHovering );
			
			Graphics g = e.Graphics;
			Rectangle rectf = new Rectangle( Position.X, Position.Y, Size.Width, Size.Height );
		
			g.FillRectangle( m_FillBrush, rectf );
			g.DrawRectangle( m_OutlinePen, rectf );
		}

#region IXmlSerializable

		public virtual void Serialize( System.Xml.XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, Name );

			XmlHelper.SafeReplaceValue( kParent, DataLabel.Height, Height );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Width, Width );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.X, X );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Y, Y );

			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, VerboseDebug );

			SerializeOutputs( kParent );
		}
		private void SerializeOutputs( XmlNode kParent)
		{
			XmlNode kOutputsNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Outputs );

            // Existing Output children are removed first, so saving into an XML node that already
            // holds data does not duplicate the links.
            XmlHelper.SafeRemoveChildren(kOutputsNode, DataLabel.Output );

			foreach(OutputJoint oj in Outputs )
			{
				XmlElement kOutputNode = XmlHelper.AppendElement( kOutputsNode, DataLabel.Output );

				SerializeOutput( kOutputNode, oj );
			}
		}
		private void SerializeOutput( XmlNode kParent, OutputJoint output )
		{
            XmlHelper.SafeRemoveChildren( kParent, DataLabel.MemberName );
			foreach(InputJoint ij in output)
			{
				// Links are stored by the target node's name, so node names must be unique on a
				// page for FixupRefs to reconnect them correctly.
				XmlHelper.AppendElementWithText(kParent,DataLabel.MemberName,ij.Owner.Name);
			}
		}
		public virtual void Unserialize( System.Xml.XmlNode kParent, ObjectDepot depot )
		{
			Name = XmlHelper.GetTextValue( kParent, DataLabel.Name );

			Height = XmlHelper.GetIntValue( kParent, DataLabel.Height );
			Width = XmlHelper.GetIntValue( kParent, DataLabel.Width );
			X = XmlHelper.GetIntValue( kParent, DataLabel.X );
			Y = XmlHelper.GetIntValue( kParent, DataLabel.Y );

			VerboseDebug = XmlHelper.GetBoolValue( kParent, DataLabel.VerboseDebug, VerboseDebug );

			UnserializeOutputs( kParent, depot );
		}
		private void UnserializeOutputs( XmlNode kParent, ObjectDepot depot )
		{
			XmlNode kOutputsNode = XmlHelper.SafeSelectElement( kParent, DataLabel.Outputs );
			XmlNodeList kOutputNodes = kOutputsNode.SelectNodes( DataLabel.Output );

			// Target names are stashed in the depot because the target nodes may not exist yet;
			// FixupRefs resolves them after the whole page has been loaded.
			ObjectDepot subdepot = depot.PushWrite( );
			ArrayList outputStrings = new ArrayList( );
			subdepot["OutputStrings"] = outputStrings;

			for(int i = 0; i < kOutputNodes.Count; i++)
			{
				outputStrings.Add( new ArrayList( ) );
				UnserializeOutput( kOutputNodes[i], ( (ArrayList)outputStrings[i] ) );
			}
		}
		private void UnserializeOutput( XmlNode kParent, ArrayList names )
		{
			XmlNodeList kOutputNodes = kParent.SelectNodes( DataLabel.MemberName );
			foreach(XmlNode node in kOutputNodes)
			{
				names.Add( node.FirstChild.Value );
			}
		}
		public virtual void FixupRefs( SLEDDoc doc, ObjectDepot depot )
		{
			// The doc should have already read in the new page and made the
			// ActivePage, so we want to check the read group
			ObjectDepot tagdepot = depot.PushRead( );
			ArrayList outputStrings = (ArrayList)tagdepot["OutputStrings"];

			for(int i = 0; i < outputStrings.Count; i++)
				FixupOutput( doc, Outputs[i], (ArrayList)outputStrings[i] );
		}

		private void FixupOutput( SLEDDoc doc, Joint joint, ArrayList names )
		{
			foreach(string name in names)
			{
				SLEDPage page = doc.Logic.ActivePage;
				int iNodeIndex = page.Nodes.IndexOfByName( name );

				// Names that cannot be found on the active page are silently dropped instead of
				// reported.
				if(iNodeIndex != -1)
				{
					BasicNode node = page.Nodes[iNodeIndex];
					joint.Add( node.Input );
				}
			}
		}
#endregion
    }
}
