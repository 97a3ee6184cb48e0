/*
 * Intermediate base for PLANTNode and PLANTComponent; it adds no members.
 */
namespace GartaRa.Tools.SLED.Data
{
	public class PLANTGraphObject : PLANTObject
	{
		public PLANTGraphObject()
		{
		}
	}
}
