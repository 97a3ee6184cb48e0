using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using GartaRa.Common.Collections;
using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Dialogs;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Data
{
	public class GameSpecificParameter : Parameter
	{
		public GameSpecificParameter()
		{
		}

		private string m_sType;
		private IGameSpecificParamData m_Data;

		public string Type
		{
			get { return m_sType; }
			set { m_sType = value; }
		}

		[XmlIgnore]
		public GameSpecificType GameSpecificType
		{
			// Returns whatever the schema lookup gives for m_sType. If Type was never set, the
			// lookup key is null.
			get
			{
				return App.GameSchema.GameSpecificTypes[m_sType];
			}
		}

		[XmlIgnore]
		public IGameSpecificParamData Data
		{
			get
			{
				return m_Data;
			}
			set
			{
				m_Data = value;
			}
		}

		/// <summary>
		/// Catches unknown XML elements during XmlSerializer loading. GetDialog reads them as
		/// name/value pairs.
		/// </summary>
		[XmlAnyElement]
		public ArrayList ParameterData = new ArrayList();

		#region Instance Methods

		public override Parameter Clone()
		{
			GameSpecificParameter newParam = new GameSpecificParameter();
			newParam.Type = m_sType;
			// The list is shared, not copied, so both parameters see changes to it.
			newParam.ParameterData = this.ParameterData;
			if (m_Data != null)
			{
				newParam.Data = (IGameSpecificParamData)m_Data.Clone();
			}
			else
			{
				// create a new data class on the fly
				newParam.Data = (IGameSpecificParamData)GameSpecificType.CreateDataInstance();
			}
			return newParam;
		}

		public override System.Windows.Forms.Form GetDialog()
		{
			// create the custom game-specific dialog
			GameSpecificEditor Dialog = GameSpecificType.CreateEditorInstance();
			// transform the list of XmlNodes, turn it into a name-value pair so the dlg can better handle it
			StringTable kDataArgsCopy = new StringTable();
			foreach (XmlElement Elem in ParameterData)
			{
				// An element with no child node maps to an empty string.
				kDataArgsCopy[Elem.Name] = Elem.FirstChild != null ? Elem.FirstChild.InnerText : string.Empty;
			}
			// hand the data off to the dialog
			Dialog.DataArgs = kDataArgsCopy;
			Dialog.EditObject = m_Data;

			return Dialog;
		}

		public override string ToString()
		{
			if (m_Data == null)
			{
				return base.ToString();
			}
			return m_Data.ToString();
		}

		#endregion


		#region ISLEDSerializable Members

		/// <summary>
		/// Serialize ourselves, or ask our template to do so for us
		/// </summary>
		public override void Serialize(XmlNode kParent)
		{
			// Serialize, Unserialize and FixupRefs all call into m_Data, so Data must be set
			// first.
			m_Data.Serialize(kParent);
		}

		/// <summary>
		/// Unserialize ourselves. Move this code to our template if we
		/// want to adopt a template strategy for unserializing
		/// </summary>
		public override void Unserialize(XmlNode kParent, ObjectDepot depot)
		{
			m_Data.Unserialize(kParent, depot);
		}

		public override void FixupRefs(SLEDDoc doc, ObjectDepot depot)
		{
			m_Data.FixupRefs(doc, depot);
		}

		#endregion
	}
}
