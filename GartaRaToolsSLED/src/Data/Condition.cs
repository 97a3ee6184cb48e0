namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// A statement that can be negated.
	/// </summary>
	public class Condition : Statement
	{
		public Condition(GartaRa.Tools.SLED.Schema.StatementTemplate Template)
			: base(Template)
		{
		}

		/// <summary>
		/// Only held in memory: Statement.Serialize does not write this flag.
		/// </summary>
		private bool m_bNegated;

		public bool Negated
		{
			get { return m_bNegated; }
			set { m_bNegated = value; }
		}
	}
}
