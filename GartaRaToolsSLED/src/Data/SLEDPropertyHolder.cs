/*
 * A property holder whose property set gains schema-defined custom properties when created. It
 * saves and loads those custom properties as Name/Value child elements of an XML node. Only
 * AddedProperty entries with a non-null value are written. On load, names with no matching
 * property are skipped, and values are applied from their string form.
 */
using System;
using System.Xml;
using GartaRa.Common.Controls;

using GartaRa.Common.Utils;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Data
{
	public class SLEDPropertyHolder : GenericPropertyContained
    {
		public SLEDPropertyHolder() 
		{
		}

		protected override void CreatePropertySet()
		{
			base.CreatePropertySet();
			App.GameSchema.AddCustomProperties( this );
		}

		public void SerializeCustomProperties( XmlNode kParent )
		{	
			// XmlNode.RemoveAll clears existing children and attributes, so repeated saves don't
			// pile up entries.
			kParent.RemoveAll();
			foreach( Property kProperty in base.PropertySet )
			{
				if( kProperty is AddedProperty )
				{
					if( (kProperty != null) && (kProperty.Value != null) )
					{
						XmlElement kPropertyElement = XmlHelper.AppendElement( kParent, DataLabel.Property );
						XmlHelper.SafeReplaceValue( kPropertyElement, DataLabel.Name, kProperty.Name );
						XmlHelper.SafeReplaceValue( kPropertyElement, DataLabel.Value, kProperty.Value.ToString() );
					}
				}
			}
		}

		public void UnserializeCustomProperties( XmlNode kParent )
		{
			XmlNodeList kProperties = kParent.SelectNodes( DataLabel.Property );

			foreach( XmlElement kPropertyElement in kProperties )
			{
				string sName = XmlHelper.GetTextValue( kPropertyElement, DataLabel.Name );
				Property kEditProperty = PropertySet.FindProperty( sName );

				if( kEditProperty != null )
				{
					string sValue =	XmlHelper.GetTextValue( kPropertyElement, DataLabel.Value );

					// The value stays -1 whenever the text doesn't parse as an integer.
					int iValue = -1;
					try 
					{
						iValue = Int32.Parse(sValue);
					}
					catch (Exception ) {}
					// InsigniaFlag is stored as a 1-based index into the InsigniaFlagStates
					// options, so "2" applies the name of Options[1].
					if( (sName.Equals("InsigniaFlag")) && (iValue != -1) )
					{
						EnumerationTemplate kFlag = App.GameSchema.GetEnumerationTemplateByName("InsigniaFlagStates");
						string sValueName = kFlag.Options[iValue - 1].ToString();
						kEditProperty.SetValueFromString(sValueName);               
					}
					else
						kEditProperty.SetValueFromString( sValue );
				}
			}
		}
	}
}
