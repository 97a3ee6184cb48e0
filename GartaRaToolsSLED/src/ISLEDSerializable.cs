/*
 * XML save and load contract, plus a reference fix-up pass and a suggested element name.
 */
using System.Xml;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED
{
	public interface ISLEDSerializable
	{
		void    Serialize(XmlNode kParent);
		void    Unserialize(XmlNode kParent, ObjectDepot depot);
		void    FixupRefs(SLEDDoc doc, ObjectDepot depot);

		string	SuggestedName
		{
			get;
		}
	}

}
