using System;
using System.IO;

namespace GartaRa.Common
{
	/// <summary>
	/// Summary description for File.
	/// </summary>
	public class SystemWrapper
	{
		private SystemWrapper()
		{}

		public static string StandardizePath(string path)
		{
			// Only converts forward slashes to backslashes; nothing else in the path is
			// normalised.
			return path.Replace('/', '\\');
		}
	}
}
