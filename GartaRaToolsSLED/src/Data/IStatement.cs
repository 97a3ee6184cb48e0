/*
 * Contract for statements that expose their grammar chain as an untyped enumerable.
 */
using System.Collections;

namespace GartaRa.Tools.SLED.Data
{
	public interface IStatement
	{
		IEnumerable GrammarChain{ get; }
	}
}
