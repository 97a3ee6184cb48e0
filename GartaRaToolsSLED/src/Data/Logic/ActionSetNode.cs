/*
 * Models a blue logic node that holds a list of action statements and draws them as a box with one
 * text line per statement. Validate first runs the base sequence and cutaway checks, then adds
 * critical errors for each bad statement. The cutaway state it reads comes from the base class's
 * depth walk, which calls IsCutawayStart and IsCutawayEnd and sets CutawayClosed. DrawText stores
 * the measured font height that PostDialogProcessing later uses to resize the box. When loading,
 * Unserialize must run before FixupRefs.
 */
namespace GartaRa.Tools.SLED.Data.Logic
{
	using System;
	using Tools.SLED.Diagnostics;
	using Tools.SLED.Schema;
	using Tools.SLED.Dialogs;
	using System.Windows.Forms;
	using System.Collections;
	using System.Xml;
	using System.Drawing;
	using GartaRa.Common.Utils;
	using GartaRa.Common.Controls;
	using GartaRa.Common.Collections;

	/// <summary>
	/// Node that performs a set of mission logic actions.
	/// </summary>
	public class ActionSetNode : BasicNode
	{
		/// <summary>
		/// The base constructor has already made the single input joint and set a yellow colour;
		/// this adds one output joint and replaces the colour.
		/// </summary>
		public ActionSetNode()
		{
			AddNewOutputJoint();
			SetDefaultSize();

			// The PrimaryColor setter keeps only the hue, so this gives pale blue fill and hover
			// tints, not pure blue.
			PrimaryColor = Color.FromArgb( 0, 0, 255 );
		}

		/// <summary>
		/// True if any statement uses the "Start/End Cutaway" template with its state parameter set
		/// to "Start". A node can therefore report both start and end.
		/// </summary>
		public bool IsCutawayStart()
		{
			foreach(Statement s in Actions)
			{
				string st = s.Template.Name;
				if(st.Equals("Start/End Cutaway"))
					foreach(DictionaryEntry de in s.Parameters)
					{
						string key = de.Key.ToString();
						string val = de.Value.ToString();

						if(key.Equals("state") && val.Equals("Start"))
							return true;
					}
			}
			return false;
		}

		bool m_bCutawayClosed = false;
		/// <summary>
		/// Set to true by the base DetermineCutawayDepthFromEnd when a matching end node is reached
		/// at depth 1. Read by DetermineCutawayState to tell a valid cutaway from an invalid one.
		/// </summary>
		public bool CutawayClosed
		{
			get { return m_bCutawayClosed; }
			set { m_bCutawayClosed = value; }
		}

		public bool IsCutawayEnd()
		{
			foreach(Statement s in Actions)
			{
				string st = s.Template.Name;
				if(st.Equals("Start/End Cutaway"))
					foreach(DictionaryEntry de in s.Parameters)
					{
						string key = de.Key.ToString();
						string val = de.Value.ToString();

						if(key.Equals("state") && val.Equals("End"))
							return true;
					}
			}
			return false;
		}

		/// <summary>
		/// Only the cutaway fields are copied; the new node gets default size, colour and an empty
		/// Actions list.
		/// </summary>
		public ActionSetNode Clone()
		{
			ActionSetNode kClone = new ActionSetNode();

			kClone.CutawayClosed = this.CutawayClosed;
			kClone.CutawayDepth = this.CutawayDepth;
			kClone.CutawayState = this.CutawayState;

			return kClone;
		}

		public override bool Validate()
		{
			// Call the base validator first to prevent blowout of
			// existing errors!
			base.Validate();

			// CutawayState is only current if DetermineCutawayDepthFromEnd and
			// DetermineCutawayState have run before this.
			foreach(Statement s in Actions)
			{
				string st = s.Template.Name;

				//Make sure saveGameState is not within cutaway:
				if(st.Equals("Save Game State")
					&& CutawayState == CutawayStates.ValidCutaway)
				{
					m_bError = true;
					NodeError e = new NodeError( );


					e.Severity = Diagnostics.Error.SeverityType.B_Critical;
					e.Node = this;
					e.Message = "Can not have a save game state action within a cutway sequence";

					m_kErrors.Add( e );
					this.ErrorMsg += e.Message + "\n";
				
				}
				else // Make sure none of the SetPlayer stuff is screwed
				if(st.StartsWith( "Set Player" ))
				{
					// A target is valid if it names an object in the world. "Set Player Target"
					// also accepts a group name when any groups exist.
					object oVal = s.Parameters["target"];
					bool bValid = oVal != null && MainForm.ActiveSLEDDoc.World.GetObject( oVal.ToString() ) != null;

					if(st.Equals( "Set Player Target" ) && bValid == false
						&& oVal != null
						&& MainForm.ActiveSLEDDoc.Groups.Count > 0)
						bValid = ( MainForm.ActiveSLEDDoc.Groups[oVal.ToString()] != null);

					if( bValid == false )
					{
						m_bError = true;
						NodeError e = new NodeError( );


						e.Severity = Diagnostics.Error.SeverityType.B_Critical;
						e.Node = this;
						e.Message = "Error in " +
							st +
							". This mission no longer contains the object '" +
							oVal;

						m_kErrors.Add( e );
						this.ErrorMsg += e.Message + "\n";
						// Skips the blank-parameter check below for this statement.
						continue;
					}
				}
				else //Finally, make sure that we're not trying to move an object to itself:
					if ( st.Equals( "Move" ) 
					)
				{
					string sOMG = string.Empty; //object to move
					string sDest = string.Empty; //destination
					//Parameter strings are not the same as parameter type strings, so I can't just ask for an object to move. To get the arguments, I need to cycle parameters, and take the first two values:
					foreach(DictionaryEntry de in s.Parameters)
					{
						//value:
						string sVal = de.Value.ToString();

						// The first value enumerated becomes the object and each later one
						// overwrites the destination. With two parameters "A" and "A", the error
						// fires.
						if ( sOMG == string.Empty )
						{
							sOMG = sVal;
						}
						else
						{
							sDest = sVal;
						}
					}

					//Make sure we're not moving an object to the same location:
					if ( sOMG.Equals( sDest ) )
					{
						m_bError = true;
						NodeError e = new NodeError();

						e.Severity = Diagnostics.Error.SeverityType.B_Critical;
						e.Node = this;
						e.Message = " moving an object '" +
											  sOMG +
											  " to itself is not permitted ";

						m_kErrors.Add( e );
						this.ErrorMsg += e.Message + "\n";
						continue;
					}
				}


				foreach(DictionaryEntry de in s.Parameters)
				{

					string sKey = de.Key.ToString();
                    string sVal = de.Value.ToString();
                    // These three placeholder strings count as blank. The value is cast to
                    // Parameter to find out whether its template allows a blank.
                    if(sVal.Equals("undefined") || sVal.Equals("(none)") || sVal.Equals("(undefined)"))
                    {

                        ParameterTemplate pt = ((Parameter)de.Value).Template;
                        if (!pt.CanBeBlank)
                        {
                            m_bError = true;
                            NodeError e = new NodeError();


                            e.Severity = Diagnostics.Error.SeverityType.B_Critical;
                            e.Node = this;
                            e.Message = sVal + " variable set for parameter '" +
                                sKey + "' in action " + s.ToString();

                            m_kErrors.Add(e);
                            this.ErrorMsg += e.Message + "\n";
                        }
                    }
                }
			}

			return !m_bError;
		}

		public override Form GetDialog()
		{
			// One dialog instance is shared by all nodes, and EditObject switches it to this node.
			ActionSetDlg Action_dlg = MainForm.theForm.ActionSetDlg;

			Action_dlg.EditObject = this;

			return (Form)Action_dlg;
		}

		public override void OnPaint( PaintEventArgs e, bool bSelected, bool bHovering )
		{
			DeterminePaintColors( bSelected, bHovering );
			
			Graphics g = e.Graphics;
			Rectangle rectf = new Rectangle( Position.X, Position.Y, Size.Width, Size.Height );
		
			g.FillRectangle( m_FillBrush, rectf );
			g.DrawRectangle( m_OutlinePen, rectf );

			DrawText( g );
		}

		int	m_iFontSize = 9;
		int	m_iMeasuredFontHeight = 10;

		private void DrawText( Graphics g )
		{
			NodeTextHelper text = new NodeTextHelper( Position, Size );

			// Light text matches the SystemBrushes.Highlight fill that DeterminePaintColors uses
			// for nodes with errors.
			if(m_bError)
				text.DrawColor = SystemColors.HighlightText;
			if(Actions.Count > 1)
				text.WordWrap = false;
			else
				text.WordWrap = true;


			text.FontSize = m_iFontSize;
			// Kept for PostDialogProcessing, so its sizing uses the height from the last paint, or
			// 10 before any paint.
			m_iMeasuredFontHeight = text.FontHeight;
			text.Reset( );

			foreach(Statement s in Actions)
			{
				text.DrawText( g, s.ToString() );
			}
		}

		public override void PostDialogProcessing()
		{
			// At least two text lines are reserved, even for an empty or single-statement node.
			int iLineHeight = Actions.Count;
			if(iLineHeight < 2)
				iLineHeight = 2;

			int h = iLineHeight * m_iMeasuredFontHeight;
			// Rounds up to the next multiple of twice the grid size, and always moves strictly
			// past it. If GridSize were 8, a height of 30 gives 32, and a height of 32 gives 48.
			h = (h / (Settings.GridSize*2) + 1) * Settings.GridSize * 2;

			int iOldHeight = Height;
			Height = h;

			if(iOldHeight != h)
			{
				// Enlarged, so move the node upwards to compensate
				int iDiffHeight = h - iOldHeight;
				// Shifts the node by half the change so it stays centred. If the node shrinks, the
				// difference is negative and it moves down.
				Y -= (iDiffHeight / 2);
			}

		}
		protected void SetDefaultSize(  )
		{
			Width = 200;
			Height = 120;
		}

		public override void Serialize( System.Xml.XmlNode kParent )
		{
			base.Serialize ( kParent );


			// The base call has already written the name, geometry and output links; the
			// statements go in their own child element.
			XmlNode kContainer = XmlHelper.SafeCreateElement( kParent, DataLabel.Statements );
			Actions.Serialize( kContainer );
		}

		public override void Unserialize( System.Xml.XmlNode kParent, ObjectDepot depot )
		{
			base.Unserialize ( kParent, depot );

			XmlNode kContainer = XmlHelper.SafeSelectElement( kParent, DataLabel.Statements );
			// The base call stores the output node names in the depot; FixupRefs turns them into
			// joint links later.
			Actions.Unserialize( kContainer, depot );
		}

		public override void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			base.FixupRefs(doc, depot);

			Actions.FixupRefs( doc, depot );
		}

		public override void RemoveReferencesTo( ITraitHolder th )
		{
			// The base version does nothing, so each statement is handled here.
			foreach( Statement s in Actions )
			{
				s.RemoveReferencesTo( th );
			}
		}

		public override void ReplaceReferencesTo( ITraitHolder primary, ITraitHolder newcomer )
		{
			foreach( Statement s in Actions )
			{
				s.ReplaceReferencesTo( primary, newcomer );
			}
		}

		
		#region Member

		public StatementList Actions = new StatementList();

		#endregion


		public override string GetToolTip()
		{
			return "ActionSetNode: Perform an mission logic action \n (setting AI, moving a object..etc).";
		}
	}
}
