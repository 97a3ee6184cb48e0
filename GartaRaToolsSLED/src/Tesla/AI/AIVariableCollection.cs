/*
 * Typed list of AIVariable objects that AIUtils searches by name to find the variable an argument
 * targets.
 */
using System;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// Holds a collection of AIVariables
	/// </summary>
	public class AIVariableCollection : System.Collections.CollectionBase
	{
		public AIVariable this[int index]
		{
			get { return (AIVariable)List[index]; }
			set { List[index] = value; }
		}

		public AIVariable this[string name]
		{
			get { return GetByName(name); }
		}

		public AIVariable GetByName(string name)
		{
			foreach (AIVariable item in List)
			{
				// Returns the first exact, case-sensitive match; later duplicates are unreachable
				// and a miss yields null.
				if (item.Name.Equals(name))
					return item;
			}

			return null;
		}

		public void Add(AIVariable value)
		{
			List.Add(value);
		}

		public void Remove(AIVariable value)
		{
			List.Remove(value);
		}
	}
}
