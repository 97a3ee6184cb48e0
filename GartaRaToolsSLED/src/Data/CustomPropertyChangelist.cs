/*
 * Game-specific parameter data that holds no state of its own: nothing is written to or read from
 * XML, reference fixup does nothing, and Clone returns null instead of a copy.
 */
using System.Xml;
using GartaRa.Common.Collections;

namespace GartaRa.Tools.SLED.Data
{
	/// <summary>
	/// Game-specific parameter data for a list of custom property changes.
	/// </summary>
	public class CustomPropertyChangelist : IGameSpecificParamData
	{
		public CustomPropertyChangelist()
		{
		}

		#region IGameSpecificParamData Members

		public object Clone()
		{
			// GameSpecificParameter.Clone sets this null as the copied parameter's Data.
			return null;
		}

		public void Serialize(XmlNode kParent)
		{
		}

		public void Unserialize(XmlNode kParent, ObjectDepot depot)
		{			
		}

		public void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
		}

		public string SuggestedName
		{
			get { return "CustomChangeList"; }
		}

		#endregion
	}
}
