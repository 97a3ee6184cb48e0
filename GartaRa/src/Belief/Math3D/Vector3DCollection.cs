using System;
using System.Collections;

namespace Belief.Math3D
{
	/// <summary>Typed list of Vector3D. The indexer returns copies, being a struct.</summary>
	public class Vector3DCollection : CollectionBase
	{
		public Vector3D this[int index]
		{
			get { return (Vector3D)List[index]; }
		}

		public int Add( Vector3D value )
		{
			return List.Add( value );
		}
	}
}
