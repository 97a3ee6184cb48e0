using System.Xml;

using GartaRa.Common;
using GartaRa.Common.Utils;

using GartaRa.Tools.SLED.Data;
using GartaRa.Tools.SLED.Data.Logic;
using GartaRa.Tools.SLED.Controls.TypeEditors;
using System.Collections;
using System.Diagnostics;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Exports every logic page as a tree of nodes. Node IDs, gate numbers and sequence numbers are
	/// all assigned during the walk, so the output depends on page and node order.
	/// </summary>
	public class LogicExporter
	{
		IDTable m_IDTable;
		protected IDTable IDTable { get { return m_IDTable; } }

		ConditionExporter m_ConditionExporter;
		StatementExporter m_StatementExporter;

		/// <summary>
		/// This starts at zero when the exporter is created and is never reset, so a second
		/// Serialize call on the same instance keeps counting from where the first one stopped.
		/// </summary>
		int m_iNextID;
		int iNextSequenceID=0;
		Stack m_SequenceIDStack=new Stack();

		public LogicExporter() {}
		
		public void Serialize(XmlNode kParent, SLEDDoc doc, IDTable idTable)
		{
			m_IDTable = idTable;

			XmlNode logicRoot = XmlHelper.SafeCreateElement(kParent, TeslaLabel.TeslaLogic);
			logicRoot.RemoveAll();

			CreateExporters(doc, idTable);

			// Gate numbers must be assigned before any node is exported, because ExportGate writes
			// GateID. This also changes the document's gate nodes.
			RenumberGates(doc);			// Mimic Tesla Magic #s..
			PrepSequenceExportData();

			ExportLogic(doc.Logic, logicRoot);
		}

		void CreateExporters(SLEDDoc doc, IDTable idTable)
		{
			m_ConditionExporter = new ConditionExporter();
			m_ConditionExporter.Document = doc;
			m_ConditionExporter.IDTable = idTable;

			m_StatementExporter = new StatementExporter();
			m_StatementExporter.Document = doc;
			m_StatementExporter.IDTable = idTable;
		}

		ConditionExporter ConditionExporter { get { return m_ConditionExporter; } }

		StatementExporter StatementExporter { get { return m_StatementExporter; } }

		
		void RenumberGates( SLEDDoc doc )
		{
			// Gates are numbered from 1 in page order, then node order. For example, two gates on
			// page 1 and one on page 2 get 1, 2 and 3.
			int iBaseGateNumber = 1;	// Mimic old Tesla Magic behavior
			//need to go through all logic pages, and move through into the unexported logic, in page order...
			//ideally, this shouldn't screw up any connections, as we're just changing the gate numbers...
			foreach(SLEDPage kPage in doc.Logic.Pages)
			{
				foreach( BasicNode node in kPage.Nodes )
				{
					if( node is GateNode )
					{
						GateNode gate = (GateNode)node;
						gate.GateID = iBaseGateNumber++;	// lazy...
					}
				}
			}
		}


		//for each page, find the root node, and then export from there....
		void ExportLogic( GameLogic data, XmlNode kParent )
		{
			//for each logic page (note that this isn't actually VISIBLE or stored right in the app, but whatever, IT'S IN THE FILE!)
			foreach( SLEDPage page in data.Pages )
			{
				ExportPage( page, kParent );
			}
		}

		void ExportPage( SLEDPage data, XmlNode kParent )
		{
			RootNode root = data.Root;
			ExportRoot( root, kParent );
		}

		void ExportRoot( RootNode data, XmlNode kParent )
		{
			//for all nodes connected to the root, export as you go....
			foreach( InputJoint joint in data.Outputs[0] )
			{
				ExportBasicNode( joint.Owner, kParent );
			}
		}

		/// <summary>
		/// A node of any type not listed here still leaves an empty data node in the output.
		/// </summary>
		void ExportBasicNode( BasicNode data, XmlNode kParent )
		{
			XmlElement newNodeTag = XmlHelper.AppendElement( kParent, DataLabel.DataNode );

			# region Decode data types
			if( data is BlockingConditionalNode )
			{
				ExportBlockingConditional( (BlockingConditionalNode)data, newNodeTag );
				return;
			}
			if( data is BranchingConditionalNode )
			{
				ExportBranchingConditional( (BranchingConditionalNode)data, newNodeTag );
				return;
			}
			if( data is ActionSetNode )
			{
				ExportActionSet( (ActionSetNode)data, newNodeTag );
				return;
			}
			if( data is TimeDelayNode )
			{
				ExportTimeDelay((TimeDelayNode)data, newNodeTag );
				return;
			}
			if( data is GateNode )
			{
				ExportGate( (GateNode)data, newNodeTag );
				return;
			}
			if(data is SequenceStartNode )
			{
				ExportSequenceStart((SequenceStartNode)data, newNodeTag );
				return;
			}
			if( data is SequenceEndNode )
			{
				ExportSequenceEnd( (SequenceEndNode)data, newNodeTag );
				return;
			}
			#endregion
		}

		void ExportNextID( XmlNode kParent )
		{
			//lame function... but so what? It makes things readable....
			XmlHelper.SafeReplaceValue( kParent, TeslaLabel.ID, m_iNextID );
			m_iNextID++;
		}

		//<ID>: Load only - auto naming / assigning
		//<Name>: yes
		//<AutoReenable>: BranchingConditional - no output needed	
		//<VerboseDebug>: yes
		//<Conditions>...
		//<Output>...
		// BranchingConditional has no AutoReenable
		void ExportBlockingConditional( BlockingConditionalNode data, XmlNode kParent )
		{
			// Do this only once..
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, "Conditional" );

			ExportNextID( kParent);
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, data.Name );
			// AutoReenable is written only for top-level blocking conditionals.
			if( data.TopLevel )
			{
				XmlHelper.SafeReplaceValue( kParent, DataLabel.AutoReenable, data.AutoReenable );
			}
			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, data.VerboseDebug );
			XmlNode conditionsNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Conditions );
			ExportConditionList( data.Conditions, conditionsNode );
			ExportOutputList( TeslaLabel.Output1, data.Outputs[0], kParent );
		}

		void ExportBranchingConditional( BranchingConditionalNode data, XmlNode kParent )
		{
			// Do this only once..
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, "Conditional" );

			ExportNextID( kParent );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, data.Name );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, data.VerboseDebug );
			XmlNode conditionsNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Conditions );
			ExportConditionList( data.Conditions, conditionsNode );
			ExportOutputList( TeslaLabel.Output1, data.Outputs[0], kParent );
			ExportOutputList( TeslaLabel.Output2, data.Outputs[1], kParent );
		}

		void ExportConditionList( ConditionCollection data, XmlNode kParent )
		{
			// Conditions form an OR of AND blocks. An OR marker closes the current block and opens
			// a new one, and the marker itself is never exported, so "A, OR, B" gives two blocks
			// holding A and B.
			kParent.RemoveAll();
			XmlElement andNode = XmlHelper.AppendElement(kParent, TeslaLabel.AndBlock);
			//for each condition, export a condition tag....
			foreach( Condition condition in data )
			{
				//an OR condition starts a new AND block
				if( condition.Template.Name.IndexOf("- OR -") > -1 )
				{
					andNode = XmlHelper.AppendElement(kParent, TeslaLabel.AndBlock);
				}
				else
				{
					XmlElement newConditionTag = XmlHelper.AppendElement( andNode, DataLabel.Condition );
					ConditionExporter.Serialize( newConditionTag, condition );
				}
			}
		}

		void ExportActionSet( ActionSetNode data, XmlNode kParent )
		{
			// Export only once
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, "ActionSet" );

			ExportNextID( kParent );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, data.Name );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, data.VerboseDebug );

			XmlNode actionsNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Statements );
			ExportActionList( data.Actions, actionsNode );
			ExportOutputList( TeslaLabel.Output1, data.Outputs[0], kParent );
		}

		void ExportActionList( StatementList data, XmlNode kParent )
		{
			// Cleared so that a re-export replaces the statements instead of appending to them.
			kParent.RemoveAll();

			//for each statement, export a statement tag....
			foreach( Statement action in data )
			{
				XmlElement newStatementTag = XmlHelper.AppendElement( kParent, DataLabel.Statement );
				StatementExporter.Serialize( newStatementTag, action );
			}
		}

		// Export time delay:
		//<Name>: yes
		//<Output1> yes
		//<VerboseDebug>: yes
		//<Statements>
			//<Statement>--the time delay action
		void ExportTimeDelay( TimeDelayNode data, XmlNode kParent )
		{
			// Export only once
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, "ActionSet" );

			ExportNextID( kParent );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, data.Name );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, data.VerboseDebug );


			// Make a one-element list (pseudo Statement) of time delay
			StatementList d = new StatementList();
			// A time delay is exported as an action set holding one synthetic Time Delay
			// statement. This needs the schema to define that action with a "delaylength"
			// parameter.
			Statement statement = App.GameSchema.Actions["Time Delay"].CreateInstance();
			((NumericParameter)statement.Parameters["delaylength"]).Value = data.DelayLength;
			d.Add( statement );

			// Export statements... (legacy against the actions list)
			XmlNode actionsNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Statements );
			ExportActionList( d, actionsNode );
			ExportOutputList( TeslaLabel.Output1, data.Outputs[0], kParent );
		}
		
		void ExportGate( GateNode data, XmlNode kParent )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, "Gate" );
			ExportNextID( kParent );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, data.Name );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, data.VerboseDebug );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.GateID, data.GateID );

			// The Conditions element is left empty; the output format still expects it on a gate.
			XmlHelper.AppendElement( kParent, DataLabel.Conditions );
			ExportOutputList( TeslaLabel.Output1, data.Outputs[0], kParent );
		}
		//<ID>: Load only, auto assign/auto name
		//<Name>
		//<VerboseDebug>
		//<GateID>
		//<Conditions>: EMPTY
		//<Output1>

		void PrepSequenceExportData()
		{
			m_SequenceIDStack.Clear();
			iNextSequenceID=0;
		}

		void ExportSequenceStart( SequenceStartNode data, XmlNode kParent )
		{
			// Sequence IDs start at 1 and follow export order. The ID is also written back to the
			// node.
			data.SequenceID = ++iNextSequenceID;
			// The ID stays on the stack while the node's outputs are exported, so any end node
			// reached below this start takes its ID.
			m_SequenceIDStack.Push(data.SequenceID);

			// Export only once
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, "ActionSet" );

			ExportNextID( kParent );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, data.Name );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, data.VerboseDebug );

			// Make a one-element list (pseudo Statement) of sequence start
			StatementList d = new StatementList();
			Statement statement = App.GameSchema.Actions["Start Sequence"].CreateInstance();
			((NumericParameter)statement.Parameters["id"]).Value = data.SequenceID;
			((NumericParameter)statement.Parameters["priority"]).Value = data.Priority;
			d.Add( statement );

			// Export statements... (legacy against the actions list)
			XmlNode actionsNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Statements );
			ExportActionList( d, actionsNode );
			ExportOutputList( TeslaLabel.Output1, data.Outputs[0], kParent );
			// Popped only after the outputs are done, which is why an end node matches its nearest
			// enclosing start.
			m_SequenceIDStack.Pop();
		}

		void ExportSequenceEnd( SequenceEndNode data, XmlNode kParent )
		{
			// An end node with no enclosing start keeps whatever SequenceID it already had.
			if( m_SequenceIDStack.Count>0 )
			{
				data.SequenceID = (int)m_SequenceIDStack.Peek();
			}

			// Export only once
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Type, "ActionSet" );

			ExportNextID( kParent );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, data.Name );
			XmlHelper.SafeReplaceValue( kParent, DataLabel.VerboseDebug, data.VerboseDebug );


			// Make a one-element list (pseudo Statement) of sequence end
			StatementList d = new StatementList();
			Statement statement = App.GameSchema.Actions["End Sequence"].CreateInstance();
			((NumericParameter)statement.Parameters["id"]).Value = data.SequenceID;
			d.Add( statement );

			// Export statements... (legacy against the actions list)
			XmlNode actionsNode = XmlHelper.SafeCreateElement( kParent, DataLabel.Statements );
			ExportActionList( d, actionsNode );
			ExportOutputList( TeslaLabel.Output1, data.Outputs[0], kParent );
		}

		void ExportOutputList( string label, Joint data, XmlNode kParent )
		{
			XmlNode outputList = XmlHelper.SafeCreateElement( kParent, label );

			// Recursion follows the links, so a node reached by two paths is exported twice with
			// two IDs, and a cycle in the graph would never finish.
			foreach( InputJoint newInput  in data )
			{
				ExportBasicNode( newInput.Owner, outputList );
			}
		}
	}
}
