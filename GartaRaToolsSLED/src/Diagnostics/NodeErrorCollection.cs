namespace GartaRa.Tools.SLED.Diagnostics
{
	/// <summary>
	/// The errors found by validating logic nodes. Other errors may be added through the base
	/// class; the indexer gives null for those.
	/// </summary>
	public class NodeErrorCollection : ErrorList
	{
		/// <summary>
		/// Shared instance; anything added to it is seen by every caller that uses Empty.
		/// </summary>
		public static readonly NodeErrorCollection Empty = new NodeErrorCollection();

		public NodeError this[int index]
		{
			get { return List[index] as NodeError; }
		}

		/// <summary>
		/// Appends to target without clearing it.
		/// </summary>
		public void CopyTo( ErrorList target )
		{
			foreach( Error error in List )
			{
				target.Add( error );
			}
		}
	}
}
