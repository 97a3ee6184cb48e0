using System;

namespace GartaRa.Common.Utils
{
	/// <summary>
	/// Summary description for StringUtil.
	/// </summary>
	public class StringUtil
	{

		// For an input of "Foo-5", this function will return "Foo."
		// For an input of "Foo-5-CC", this function will return "Foo-5-CC." See < 'for loop'>
		public static string ExtractBaseName(string name)
		{
			// A name with no '-' is returned unchanged.
			string szBaseName = name;
		
			// Remove sequence numbers, if any. For example, Node2 is made up of Subnodes {Node2-0, Node2-1, Node2-2}
			int iSeqNumberPosition = name.LastIndexOf('-');

			if (iSeqNumberPosition > -1)
			{
				bool bIsNumber = true;

				// An empty suffix such as "Foo-" counts as numeric, so it becomes "Foo".
				for (int jj = iSeqNumberPosition + 1; jj < name.Length; jj++)
				{
					if (!Char.IsDigit(name,jj))
					{
						bIsNumber = false;
						break;
					}
				}
				if (bIsNumber) 
				{
					szBaseName = name.Remove(iSeqNumberPosition, name.Length - iSeqNumberPosition);
				}
			}

			return szBaseName;
		}
	}
}
