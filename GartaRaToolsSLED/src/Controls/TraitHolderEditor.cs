/*
 * Drop-down editor that lists every trait holder in the active document, optionally only those
 * with one required trait, plus one shared placeholder entry that stands for "no value". Choosing
 * the placeholder writes null back to the edited property.
 */
using GartaRa.Common.TypeEditors;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	public class TraitHolderEditor : EnumEditorBase, ITypeEditor
	{
		private static GameObject ms_kNullObject = new GameObject( null );

		private string m_sRequiredTrait = null;

		public TraitHolderEditor()
		{
		}

		public TraitHolderEditor( string sRequiredTrait )
		{
			m_sRequiredTrait = sRequiredTrait;
		}

		protected override void PopulateEnumOptions()
		{
			foreach( ITraitHolder kHolder in MainForm.ActiveSLEDDoc )
			{
				if( ( m_sRequiredTrait == null ) || kHolder.HasTrait( m_sRequiredTrait ) )
				{
					EditControl.Items.Add( kHolder );
				}
			}

			EditControl.Items.Add( ms_kNullObject );
			EditControl.Sorted = true;
			EditControl.MaxDropDownItems = 30;
		}

		protected override void PopulateControlValues()
		{
			EditControl.SelectedItem = EditProperty.Value;
		}

		protected override void ExtractControlValues()
		{
			// Reference comparison: only the shared placeholder instance maps to null.
			if( EditControl.SelectedItem != (object)ms_kNullObject )
			{
				EditProperty.Value = EditControl.SelectedItem;
			}
			else
			{
				EditProperty.Value = null;
			}
		}
	}
}
