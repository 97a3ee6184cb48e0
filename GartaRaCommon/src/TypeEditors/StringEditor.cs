using System;
using System.Windows.Forms;
using GartaRa.Common.Controls;
using GartaRa.Common;

namespace GartaRa.Common.TypeEditors
{
    /// <summary>
    /// Type editor to handle editing a string (e.g. the name)
    /// </summary>
    public class StringEditor : TextBoxEditorBase, ITypeEditor
    {
        private string m_EditValue;

		public StringEditor()
		{
        }

		/// <summary>
		/// Copies the property text into the text box when the edit begins.
		/// </summary>
		protected override void PopulateControlValues()
		{
			m_EditValue = (string) EditProperty.Value;
			EditControl.Text = m_EditValue;
		}

		protected override void ExtractControlValues()
		{
			m_EditValue = EditControl.Text;

			// The property is only assigned when the text really differs, so an unchanged edit
			// does not set the value again; a null value is always replaced.
			if ( EditProperty.Value == null || !EditProperty.Value.Equals( m_EditValue ) )
			{ 
				EditProperty.Value = m_EditValue; 
			}
		}

    } // class

} // namespace
