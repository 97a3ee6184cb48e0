/*
 * Edits a float property as text, showing 0 for a null value and writing back only text that
 * parses as a number.
 */
using System;
using System.Windows.Forms;

using GartaRa.Common.Controls;


namespace GartaRa.Common.TypeEditors
{
	public class FloatEditor : TextBoxEditorBase, ITypeEditor
	{
		public FloatEditor()
		{
		}


		// Implementation
		// --------------
		protected override void PopulateControlValues()
		{
			object value = EditProperty.Value;
			if ( value != null )
			{
				m_fEditValue = (float)EditProperty.Value;
			}
			else
			{
				m_fEditValue = 0.0f;
			}

			EditControl.Text = m_fEditValue.ToString();
		}

		protected override void ExtractControlValues()
		{
			try
			{
				// The text is parsed as a double with the current culture, then narrowed to float.
				// Unparseable text leaves the property unchanged.
				m_fEditValue = (float)System.Double.Parse( EditControl.Text );
				EditProperty.Value = m_fEditValue;
			}
			catch (System.FormatException)
			{
			}
		}



		float m_fEditValue = 0;
	}
}
