using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Summary description for AdapterCollections.
	/// </summary>
	public class StateMachineStatementCollection : StatementListBase
	{
		/// <summary>
		/// Read-only indexer; the cast throws InvalidCastException if the item at that index is not
		/// a StateMachineStatement.
		/// </summary>
		public StateMachineStatement this[int index]
		{
			get { return (StateMachineStatement)List[index]; }
		}


		/// <summary>
		/// Adds a new StateMachine to the adapter list.
		/// </summary>
		/// <param name="newAction"></param>
		public void Add(StateMachineStatement newAction)
		{
			List.Add(newAction);
		}

		public void Remove(StateMachineStatement item)
		{
			List.Remove(item);
		}
	}

}
