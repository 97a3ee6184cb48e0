using System.Collections;

namespace GartaRa.Tools.SLED
{
/// <summary>
/// Pairs an item with a flag that starts as false and is set only by code outside this class.
/// </summary>
public class SerializationEntry
{
	public ISLEDSerializable Item;
	public bool Success = false;
	
	public SerializationEntry( ISLEDSerializable i )
	{
		Item = i;
	}
}

//
/// A list of serializable interface items
//
public class SerializationList : System.Collections.CollectionBase
{
	//
	// Public Member functions
	//
	
	public void Add( SerializationEntry item ) { List.Add( item ); }
}
}
