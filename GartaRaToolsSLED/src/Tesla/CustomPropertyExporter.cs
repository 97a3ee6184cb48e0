using System.Xml;
using GartaRa.Common.Controls;
using GartaRa.Common.Utils;

namespace GartaRa.Tools.SLED.Tesla
{
	/// <summary>
	/// Holds only static helpers; the private constructor keeps it from being instantiated.
	/// </summary>
	public class CustomPropertyExporter
	{
		private CustomPropertyExporter()
		{
		}

		public static void SerializeCustomProperty(XmlNode kParent, Property p, IDTable idTable)
		{
			// really, we should have the outside do this work, but this
			// works, so it's done here.
			SerializeCustomProperty( kParent, p.Name, p.Value.ToString(), idTable );
		}

		public static void SerializeCustomProperty( XmlNode kParent, string sPropertyName, string sPropertyValue, IDTable idTable )
		{
			XmlHelper.SafeReplaceValue( kParent, DataLabel.Name, sPropertyName );
			XmlHelper.SafeReplaceValue( kParent, TeslaLabel.PropertyNumber, App.GameSchema.GetCustomPropertyTemplateIndexByName(sPropertyName) );
			// Itty bitty new bit of code... here we look up the Type Editor.
			// if this type editor is an enum editor, then this property
			// value on the app is an enumeration.. and we need to look up the enum number
			// Gotta look this up in the enums table, and find the INDEX of the string we have in there...
			Schema.CustomPropertyTemplate template = App.GameSchema.CustomPropertyTemplates[sPropertyName];
			// Only properties edited with the enum editor are turned into numbers; every other
			// property keeps its string value.
			if( template!=null && template.EditorTypeName != null && template.EditorTypeName.Equals( "GartaRa.Tools.SLED.Controls.TypeEditors.EnumPopulatedEditor" ) )
			{
				// Ignore EditorArgs[1], it is for Game Data Tool only
				Schema.EnumerationTemplate et = App.GameSchema.GetEnumerationTemplateByName( template.EditorArgs[0] );
				// Enum values are written one-based: the first option exports as 1, and a value
				// not in the list gives IndexOf -1, which exports as 0.
				int iIndex = et.Options.IndexOf( sPropertyValue )+1;
				XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, iIndex );
			}
			else
			{
				XmlHelper.SafeReplaceValue( kParent, DataLabel.Value, sPropertyValue );
			}
		}
	}
}
