namespace GartaRa.Common.TypeEditors {
	using System;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using System.Collections;
	using GartaRa.Common.Controls;

	public class GenericEnumEditor : EnumEditorBase, ITypeEditor {
		Type m_kCurrentType;
		Hashtable m_kStringToEnumMap;

		public GenericEnumEditor() {
			this.m_kCurrentType = null;
			this.m_kStringToEnumMap = new Hashtable();
		}

		/// <summary>
		/// Adds items from the enumeration to the combo box control
		/// </summary>
		protected override void PopulateEnumOptions() {
			// The option list is rebuilt only when the enum type changes, so repeated edits of the
			// same type reuse it.
			if (this.m_kCurrentType != EditProperty.Type) {
				this.m_kCurrentType = EditProperty.Type;

				// Clear our list of options in the combobox
				this.EditControl.Items.Clear();

				// Clear the dictionary of values
				this.m_kStringToEnumMap.Clear();

				Array kEnums = Enum.GetValues(this.m_kCurrentType);

				foreach (object obj in kEnums) {
					this.EditControl.Items.Add(obj.ToString());
					// Maps each displayed name back to its boxed enum value, so the selected
					// string can be turned back into the enum.
					this.m_kStringToEnumMap[obj.ToString()] = obj;
				}
			}
		}

		protected override void PopulateControlValues(){
			// Selects the item whose text matches the value's name.
			this.EditControl.SelectedItem = EditProperty.Value.ToString();
		}

		protected override void ExtractControlValues() {
			// Look up our current state in the dictionary
			EditProperty.Value = this.m_kStringToEnumMap[EditControl.SelectedItem];
		}
	}
}
