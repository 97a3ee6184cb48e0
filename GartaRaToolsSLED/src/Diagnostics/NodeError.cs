using GartaRa.Tools.SLED.Data.Logic;

namespace GartaRa.Tools.SLED.Diagnostics
{
	/// <summary>
	/// An error found in a logic node; the node is kept so the error list can jump to it.
	/// </summary>
	public class NodeError : Error
	{
		private BasicNode m_kNode = null;

		public NodeError()
		{
		}

		public BasicNode Node
		{
			get { return m_kNode; }
			set { m_kNode = value; }
		}

		/// <summary>
		/// The node's name comes first, for example "ActionSet-2: ...".
		/// </summary>
		public override string ToString()
		{
			return m_kNode.Name + ": " + Message;
		}
	}
}
