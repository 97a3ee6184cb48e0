using System;

namespace GartaRa.Common.Utils
{
	/// <summary>
	/// Thrown by many of the XmlHelper functions when looking for an element
	/// which is missing
	/// </summary>
	public class ElementNotFoundException : XmlHelperException 
	{
	    /// <summary>
	    /// The missing element of the exception
	    /// </summary>
		public string ElementName;
	
		/// <summary>
		/// Constructor that takes simply the missing element's name
		/// </summary>
		/// <param name="elementName">name of the element that failed</param>
		public ElementNotFoundException(string elementName) : base()
		{
			// The base message is the default exception text, so ElementName is the only detail.
			ElementName = elementName;
		}
		
		/// <summary>
		/// Constructor that takes a custom message and element's name
		/// </summary>
		/// <param name="message">custom error message</param>
		/// <param name="elementName">name of the element that failed</param>
		public ElementNotFoundException(string message, string elementName) 
			: base(message) 
		{
			ElementName = elementName;
		}

		/// <summary>
		/// Constructor that takes a custom message, a nested exception and
		/// an element's name.
		/// </summary>
		/// <param name="message">custom error message</param>
		/// <param name="inner">nested exception</param>
		/// <param name="elementName">name of the element that failed</param>
		public ElementNotFoundException(string message, Exception inner, string elementName) 
			: base(message, inner)
		{
			ElementName = elementName;
		}
	}
}
