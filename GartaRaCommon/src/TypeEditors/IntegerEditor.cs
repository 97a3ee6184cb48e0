/*
 * Edits an integer property as text: the value, or 0 when it is null, is shown in the text box and
 * parsed back into the property on extraction.
 */
namespace GartaRa.Common.TypeEditors {
	using System;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using GartaRa.Common.Controls;

	public class IntegerEditor : TextBoxEditorBase, ITypeEditor {
		public IntegerEditor() {}

		/// <summary>
		/// Sets the string values from the control
		/// </summary>
		protected override void PopulateControlValues() {
			int iValue;
			if (this.EditProperty.Value != null) {
				iValue = (int)EditProperty.Value;
			}else{
				iValue = 0;
			}

			this.EditControl.Text = iValue.ToString();
		}

		protected override void ExtractControlValues() {
			try{
				// Non-numeric or out-of-range text is ignored, so the property keeps its previous
				// value.
				int iEditValue = int.Parse(this.EditControl.Text);
				
				this.EditProperty.Value = iEditValue;
			}catch(FormatException){
			}catch(OverflowException){}
		}		
	}
}
