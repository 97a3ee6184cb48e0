using System;

using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using GartaRa.Common.Collections;

namespace GartaRa.Common.Utils
{
	/// <summary>
	/// Summary description for XmlHelper.
	/// </summary>
	public class XmlHelper
	{
		/// <summary>
		/// This function handles the creation of an XmlElement with a text value by destructively modifying the
		/// supplied XmlDocument.
		/// </summary>
		public static XmlElement CreateElementWithText(XmlDocument kDoc, string sElementName, string sValue)
		{
			XmlElement kElement = kDoc.CreateElement(sElementName);
			XmlNode	kTextNode = kDoc.CreateTextNode(sValue);
			kElement.AppendChild(kTextNode);
			return kElement;
		}

		/// <summary>
		/// This function handles the creation of an XML element and appending it to the XmlDocument containing this kParent
		/// </summary>
		public static void AppendElementWithText(XmlNode kParent, string sElementName, string sValue)
		{
			XmlNode kChild = CreateElementWithText(kParent.OwnerDocument, sElementName, sValue);
			kParent.AppendChild(kChild);
		}

		public static XmlElement AppendElement(XmlNode kParent, string sElementName)
		{
			XmlElement kChild = (XmlElement)kParent.OwnerDocument.CreateElement(sElementName);
			kParent.AppendChild(kChild);
			return kChild;
		}

		public static void RearrangeChildren(XmlNode kParent, StringCollection order)
		{
			XmlNode kChild;
			// Each matched child is moved to the end in turn, so the listed names end up last and
			// in list order, after any children that are not listed.
			foreach ( string s in order )
			{
				kChild = kParent.SelectSingleNode(s);
				if (kChild != null)
				{
					kParent.RemoveChild(kChild);
					kParent.AppendChild(kChild);
				}
			}
		}

		public static void PrependElementWithText(XmlNode kParent, string sElementName, string sValue)
		{
			XmlNode kChild = CreateElementWithText(kParent.OwnerDocument, sElementName, sValue);
			kParent.PrependChild(kChild);
		}

		/// <summary>
		/// Includes a test so that an ElementNotFoundException is not thrown. This only removes
		/// one node at a time.
		/// </summary>
		public static void SafeRemoveChild(XmlNode kNode, string element)
		{
			XmlNode kChild = kNode.SelectSingleNode(element);
			if (kChild != null)
			{
				kNode.RemoveChild(kChild);
			}
		}

		/// <summary>
		/// Removes all children matching the provided element selection String.
		/// </summary>
		public static void SafeRemoveChildren(XmlNode kParent, string element)
		{
			// SelectNodes is used to collect the matches before any are removed.
			XmlNodeList kChildens = kParent.SelectNodes(element);
			
			foreach(XmlNode node in kChildens)
			{
				kParent.RemoveChild(node);
			}
		}

		/// <summary>
		/// Finds a node named by kReplacement.Name in kParent, removes it and replaces
		/// it with kReplacement
		/// </summary>
		public static void SafeReplaceChild(XmlNode kParent, XmlNode kReplacement)
		{
			// The replacement's name is used as an XPath, so it must be a valid element name.
			XmlNode kChild = kParent.SelectSingleNode(kReplacement.Name);
			if (kChild != null)
			{
				// Only the first match is replaced; any further duplicates stay.
				kParent.ReplaceChild(kReplacement, kChild);
			}
			else
			{
				kParent.AppendChild(kReplacement);
			}
		}

		/// <summary>
		/// Creates a new element with the given text value, removing any existing elements
		/// of the same name before doing so
		/// </summary>
		public static void SafeReplaceValue(XmlNode kParent,
			string sElementName, string sValue)
		{
			XmlNode kChild = CreateElementWithText(kParent.OwnerDocument,
				sElementName, sValue);
			SafeReplaceChild(kParent, kChild);
		}

		public static bool MoveChildAfter(XmlNode kParent, string sChild, string sTarget)
		{
			XmlNode kChild = kParent.SelectSingleNode(sChild);
			if (kChild == null)
			{
				return false;
			}
			XmlNode kTarget = kParent.SelectSingleNode(sTarget);
			if (kTarget == null)
			{
				return false;
			}
			// The child is removed first so that InsertAfter does not leave two copies.
			kParent.RemoveChild(kChild);
			kParent.InsertAfter(kChild, kTarget);
			return true;
		}

		/// <summary>
		/// Wrapper for SafeReplaceValue to replace int values
		/// </summary>
		public static void SafeReplaceValue(XmlNode kParent,
			string sElementName, int iValue)
		{
			SafeReplaceValue(kParent, sElementName, iValue.ToString());
		}

		/// <summary>
		/// Wrapper for SafeReplaceValue to replace float values
		/// </summary>
		public static void SafeReplaceValue(XmlNode kParent,
			string sElementName, float fValue)
		{
			// This uses the current culture format, and GetFloatValue parses with the current
			// culture too, so files may not round-trip between locales.
			SafeReplaceValue(kParent, sElementName, fValue.ToString());
		}

		/// <summary>
		/// Wrapper for SafeReplaceValue to replace bool values
		/// </summary>
		public static void SafeReplaceValue(XmlNode kParent,
			string sElementName, bool bValue)
		{
			if (bValue) SafeReplaceValue(kParent, sElementName, "true");
			else SafeReplaceValue(kParent, sElementName, "false");
		}

		public static void SafeReplaceValue(XmlNode kParent,
			string sElementName, Color kColor)
		{
			// Like the other overloads, this reuses an existing element of the same name, so
			// repeated calls overwrite the stored values.
			XmlElement kChild = SafeCreateElement(kParent, sElementName);
			SafeReplaceValue(kChild, "R", kColor.R);
			SafeReplaceValue(kChild, "G", kColor.G);
			SafeReplaceValue(kChild, "B", kColor.B);
			SafeReplaceValue(kChild, "A", kColor.A);
		}

		public static void SafeReplaceValue(XmlNode kParent,
			string sElementName, Rectangle kRect)
		{
			// This also replaces rather than appends.
			XmlElement kChild = SafeCreateElement(kParent, sElementName);
			SafeReplaceValue(kChild, "X", kRect.X);
			SafeReplaceValue(kChild, "Y", kRect.Y);
			SafeReplaceValue(kChild, "W", kRect.Width);
			SafeReplaceValue(kChild, "H", kRect.Height);
		}

		/// <summary>
		/// Creates an element with the given path, if it doesn't already exist. This is done
		/// destructively to the given XmlNode parent.
		/// </summary>
		/// <param name="kParent">The parent node the parent, created node will be added to</param>
		/// <param name="sXPath">The XPath for the element to create</param>
		/// <returns>The element that was created or already existed</returns>
		public static XmlElement SafeCreateElement(XmlNode kParent, string sXPath)
		{
			XmlElement kThis = (XmlElement)kParent.SelectSingleNode(sXPath);
			if (kThis == null)
			{
				// Only a simple name or a name followed by a predicate works here, for example
				// "Item[2]" creates "Item".
				kThis = kParent.OwnerDocument.CreateElement(ExtractElementName(sXPath));
				kParent.AppendChild(kThis);
			}
			return kThis;
		}
		
		/// <summary>
		/// Exctracts the base element name from an XPath expression.
		/// Do not handle the whole range of complex XPath expressions.
		/// </summary>
		/// <param name="sXPathExpr">XPath expression</param>
		/// <returns>base element name</returns>
		private static string ExtractElementName(string sXPathExpr)
		{
			int iNdx = sXPathExpr.IndexOf('[');
			if (iNdx == -1)
				return sXPathExpr;
			else
				return sXPathExpr.Substring(0, iNdx);
		}

		/// <summary>
		/// Quotes a value as an XPath string literal, so a name holding quote characters can
		/// stand in a predicate such as "Item[Name=...]".
		/// </summary>
		public static string XPathLiteral(string s)
		{
			if (s == null) s = "";
			if (s.IndexOf('\'') < 0) return "'" + s + "'";
			if (s.IndexOf('"') < 0) return "\"" + s + "\"";
			return "concat('" + s.Replace("'", "',\"'\",'") + "')";
		}

		/// <summary>
		/// Wrapper for SelectSingleNode, casting the result to an XmlElement. If the
		/// named element does not exist, an ElementNotFoundException is thrown.
		/// </summary>
		public static XmlElement SafeSelectElement(XmlNode kParent, string sElementName)
		{
			XmlElement	kThis = null;
			XmlNode		kNode = kParent.SelectSingleNode(sElementName);
			// A match that is not an element, such as an attribute, is treated as missing.
			if (kNode is XmlElement) kThis = (XmlElement)kNode;
			if (kThis == null)
			{
				throw new ElementNotFoundException
					("Error reading XML trying to find node", sElementName);
			}
			return kThis;
		}

		/// <summary>
		/// Gets the string value of an element's child node that is of type XmlNodeType.Text
		/// </summary>
		public static string GetTextValue(XmlNode kParent, string sElementName)
		{
			string		sValue = null;
			XmlNode		kChild = kParent.SelectSingleNode(sElementName);
			if (kChild != null)
			{
				// An empty element or one whose first child is not text yields null, not "".
				if (kChild.FirstChild != null
					&& kChild.FirstChild.NodeType == XmlNodeType.Text)
				{
					sValue = kChild.FirstChild.Value;
				}
			}
			else
			{
				throw new ElementNotFoundException
					("Error reading XML trying to find node", sElementName);
			}
			return sValue;
		}

		/// <summary>
		/// Tries to read the named Xml element and return its text content, if it does
		/// not exist, defaultValue is returned instead.
		/// </summary>
		public static string GetTextValue(XmlNode kParent, string sElementName, string defaultValue)
		{
			string val = defaultValue;
			
			try
			{
				val = GetTextValue(kParent, sElementName);
			}
			catch (ElementNotFoundException) {}

			return val;
		}

		/// <summary>
		/// Retrieves a floating point value from the text node of an element
		/// </summary>
		public static float GetFloatValue(XmlNode kParent, string sElementName)
		{
			string	sValue = GetTextValue(kParent, sElementName);
			float	fValue = 0f;
			try
			{
				// A null value makes Parse throw ArgumentNullException, which is not caught,
				// whereas bad text returns 0.
				fValue = Single.Parse(sValue);
			}
			catch (FormatException) {}
			return fValue;
		}

		/// <summary>
		/// Tries to read the named Xml element and return it as a float, if it does
		/// not exist, defaultValue is returned instead.
		/// </summary>
		public static float GetFloatValue(XmlNode kParent, string sElementName, float defaultValue)
		{
			float val = defaultValue;
			
			try
			{
				val = GetFloatValue(kParent, sElementName);
			}
			catch (ElementNotFoundException) {}

			return val;
		}

		/// <summary>
		/// Retrieves an integer value from the text node of an element
		/// </summary>
		public static int GetIntValue(XmlNode kParent, string sElementName)
		{
			string	sValue = GetTextValue(kParent, sElementName);
			int		iValue = 0;
			// Missing text or badly formed text yields 0; an overflow still throws.
			if (sValue != null)
			{
				try
				{
					iValue = Int32.Parse(sValue);
				}
				catch (FormatException) {}
			}
			return iValue;
		}

		/// <summary>
		/// Tries to read the named Xml element and return it as an int, if it does not
		/// exist, defaultValue is returned instead.
		/// </summary>
		public static int GetIntValue(XmlNode kParent, string sElementName, int defaultValue)
		{
			int val = defaultValue;
			try
			{
				val = GetIntValue(kParent, sElementName);
			}
			catch (ElementNotFoundException) {}
			return val;
		}

		/// <summary>
		/// Retrieves a boolean value from the text node of an element
		/// </summary>
		public static bool GetBoolValue(XmlNode kParent, string sElementName)
		{
			string  sValue = GetTextValue(kParent,sElementName);
			// The comparison is case-sensitive, so "True" and "yes" read as false.
			return (sValue == "true" ||
					sValue == "Yes");
		}

		public static bool GetBoolValue(XmlNode kParent, string sElementName, bool defaultValue)
		{
			bool val = defaultValue;
			try
			{
				val = GetBoolValue(kParent, sElementName);
			}
			catch (ElementNotFoundException) {}
			return val;
		}

		public static Color GetColorValue(XmlNode kParent, string sElementName)
		{
			// A missing channel element throws, so the default overload returns the whole default
			// colour.
			XmlElement kChild = SafeSelectElement(kParent, sElementName);
			byte chanR   = (byte)GetIntValue(kChild, "R");
			byte chanG   = (byte)GetIntValue(kChild, "G");
			byte chanB   = (byte)GetIntValue(kChild, "B");
			byte chanA   = (byte)GetIntValue(kChild, "A");
			return Color.FromArgb(chanA, chanR, chanG, chanB);
		}

		public static Color GetColorValue(XmlNode kParent, string sElementName,
			Color kDefaultValue)
		{
			Color val = kDefaultValue;
			try
			{
				val = GetColorValue(kParent, sElementName);
			}
			catch (ElementNotFoundException) {}
			return val;
		}

		public static Rectangle GetRectValue(XmlNode kParent, string sElementName)
		{
			XmlElement	kChild	= SafeSelectElement(kParent, sElementName);
			int		x	= GetIntValue(kChild, "X");
			int		y	= GetIntValue(kChild, "Y");
			int		w	= GetIntValue(kChild, "W");
			int		h	= GetIntValue(kChild, "H");
			return new Rectangle(x, y, w, h);
		}

		public static Rectangle GetRectValue(XmlNode kParent, string sElementName,
			Rectangle kDefaultValue)
		{
			Rectangle	val = kDefaultValue;
			try
			{
				val = GetRectValue(kParent, sElementName);
			}
			catch (ElementNotFoundException) {}
			return val;
		}
	}
}
