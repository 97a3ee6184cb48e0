using System.Collections;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Summary description for StateMachineStatement.
	/// </summary>
	public class StateMachineStatement : GartaRa.Tools.SLED.Data.IStatement
	{

		/// <summary>
		/// Reference to the actual stateMachine me..
		/// </summary>
		private StateMachine m_StateMachine;
		public StateMachine StateMachine
		{
			get{return m_StateMachine;}
		}

		/// <summary>
		/// Grammar chain holds the result of this AIStateMachineStatement
		/// AIStateMachines don't need much in the way of grammar.
		/// All that we do here is add the name and arguments.
		/// </summary>
		private ArrayList m_GrammarChain = new ArrayList();
		public IEnumerable GrammarChain 
		{
			get{return m_GrammarChain;}
		}


		#region Constructors
		public StateMachineStatement(StateMachine src) 
		{
			this.m_StateMachine = src;

			// Built once here. Later changes to the machine's name or args are not reflected until
			// a new statement is created.
			ConstructGrammarChain();
		}
		#endregion

		#region GrammarChain manipulators

		/// <summary>
		/// Builds the grammar chain from the statemachine
		/// </summary>
		private void ConstructGrammarChain()
		{
			m_GrammarChain.Add( this.StateMachine.Name + ": " );

			foreach (AIArg arg in this.StateMachine.ArgList)
			{
				m_GrammarChain.Add( "(" );
				// Stored as an object and turned into text only in ToString, where a null
				// Parameter throws. Example: "Patrol" with args x and y renders "Patrol: (x) (y)
				// ".
				m_GrammarChain.Add( arg.Parameter );
				m_GrammarChain.Add( ") " );
			}
		}
	
		#endregion

		public override string ToString()
		{
			System.Text.StringBuilder targetText = new System.Text.StringBuilder();
			targetText.Remove(0, targetText.Length);
			foreach(object o in m_GrammarChain)
			{
				targetText.Append(o.ToString());
			}

			return targetText.ToString();
		}

	}
}
