/*
 * Edits a boolean property through the drop-down list from EnumEditorBase, offering boxed true and
 * false and selecting the item that matches the property's current value.
 */
using System.Windows.Forms;


namespace GartaRa.Common.TypeEditors
{
	public class BooleanEditor : EnumEditorBase, ITypeEditor
	{
		
		public BooleanEditor()
		{
		}


		// EnumEditor implementation
		// -------------------------
		protected override void PopulateEnumOptions()
		{
			EditControl.Items.Add( true );
			EditControl.Items.Add( false );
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
