using System;
using System.Xml;
using GartaRa.Common;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Tesla.AI
{
	/// <summary>
	/// The base variable class holds the generic
	/// identification of any variable.  A variable
	/// has a Type, Name, and (optional) Value
	/// </summary>
	public class AIVariable : INameable
	{
		//Basics
		private string		m_sName;
		public string Name
		{
			get{return m_sName;}
			set
			{
				// The old name goes into the event args so listeners can find the entry under its
				// previous name.
				string tmpstr = m_sName;
				m_sName = value;
				// Raised on every assignment, even when the name does not change.
				if (NameChanged != null)
				{
					NameChangeEventArgs args = new NameChangeEventArgs(this, tmpstr);
					NameChanged(this, args);
				}
			}
		}


		/// <summary>
		/// Externally-driven events that detect changes to object.  Used
		/// for updating tree, etc.
		/// </summary>
		public event NameChangeEventHandler NameChanged;

		//Additions
		private string		m_sTypeName;
		public string TypeName
		{
			get{return m_sTypeName;}
			set{m_sTypeName = value;}
		}
		private string		m_sValue;
		public string Value
		{
			get{return m_sValue;}
			set{m_sValue = value;}
		}




		/// <summary>
		/// Constructor
		/// </summary>
		public AIVariable()
		{
		}

		public static AIVariable CreateInstance(XmlNode kParent)
		{
			AIVariable instance = new AIVariable();
			
			instance.Name = XmlHelper.GetTextValue(kParent, TeslaAILabel.Name, "unnamed");
			
			instance.TypeName = XmlHelper.GetTextValue(kParent, TeslaAILabel.Type, "unknown");

			// Fallback texts: "unnamed" and "unknown" when absent, and an empty Value rather than
			// null, since args are later filled from this text.
			instance.Value = XmlHelper.GetTextValue(kParent, TeslaAILabel.Value, string.Empty);

			return instance;
		}
	}
}
