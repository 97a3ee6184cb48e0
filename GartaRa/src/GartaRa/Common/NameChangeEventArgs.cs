/*
 * Carries a renamed item together with the name it had before.
 */
namespace GartaRa.Common
{
	public class NameChangeEventArgs
	{
		public string		OldName;
		public INameable	Item;
		public NameChangeEventArgs(INameable item, string name)
		{
			Item		= item;
			OldName     = name; 
		}
		
	}
}
