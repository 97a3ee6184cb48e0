/*
 * A typed list of joints whose Remove ignores any index outside 0 to Count − 1 instead of
 * throwing.
 */
using System.Collections;

namespace GartaRa.Tools.SLED.Data.Logic
{
	/// <summary>
	/// Summary description for JointCollection.
	/// </summary>
	public class JointCollection : CollectionBase
	{
		public Joint this[int index] 
		{
			get { return((Joint)List[index]); }
		}

		public void Add( Joint newJoint ) 
		{
			List.Add( newJoint );
		}

		public void Remove( int index ) 
		{
			if( index > Count - 1 || index < 0 ) 
			{
				// Nothing to remove...
				return;
			}

			List.RemoveAt( index );
		}
	}
}
