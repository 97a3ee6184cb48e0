using System;

namespace GartaRa.Common.Utils
{
	/// <summary>
	/// Base of the exceptions thrown by the XmlHelper functions
	/// </summary>
	public class XmlHelperException : Exception
	{
		public XmlHelperException() : base()
		{
		}

		public XmlHelperException(string message) : base(message)
		{
		}

		public XmlHelperException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
