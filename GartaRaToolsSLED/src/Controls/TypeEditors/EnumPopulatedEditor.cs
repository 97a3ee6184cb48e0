/*
 * A drop-down type editor whose choices are the options of an enumeration named in the game
 * schema, looked up when the options are populated. The property's value selects the matching
 * item, and the selected item is written back.
 */
using System;
using System.Windows.Forms;
using GartaRa.Common.TypeEditors;
using GartaRa.Tools.SLED.Schema;

namespace GartaRa.Tools.SLED.Controls.TypeEditors
{
	/// <summary>
	/// Summary description for EnumPopulatedEditor.
	/// </summary>
	public class EnumPopulatedEditor : EnumEditorBase,ITypeEditor
	{
		private string m_sEnumName = string.Empty;

		public EnumPopulatedEditor(string sEnumName)
		{
			m_sEnumName = sEnumName;
		}

		public string EnumName
		{
			get { return m_sEnumName; }
			set { m_sEnumName = value; }
		}

		protected override void PopulateEnumOptions()
		{
 			EnumerationTemplate eEnum = App.GameSchema.GetEnumerationTemplateByName( EnumName );

			if ( eEnum != null )
			{
				foreach ( string str in eEnum.Options )
					EditControl.Items.Add( str );
			}
			else
			{
				// An unknown name gives a single placeholder item that quotes the name, so the
				// list shows what failed.
				EditControl.Items.Add( "(Invalid Enum '" + EnumName + "')" );
			}
		}

		protected override void PopulateControlValues()
		{
			EditControl.SelectedItem = EditProperty.Value;
		}

		protected override void ExtractControlValues()
		{
			EditProperty.Value = EditControl.SelectedItem;
		}
	}
}
