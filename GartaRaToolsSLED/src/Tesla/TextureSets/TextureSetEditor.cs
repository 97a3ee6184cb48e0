/*
 * A property editor that offers the texture sets of the current edit object's type as choices and
 * stores the chosen name as the property value.
 */
using System;
using System.Windows.Forms;
using GartaRa.Common.TypeEditors;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Tesla.TextureSets
{
	/// <summary>
	/// Summary description for TextureSetEditor.
	/// </summary>
	public class TextureSetEditor: EnumEditorBase, ITypeEditor 
	{
		public TextureSetEditor()
		{}

		protected override void PopulateEnumOptions()
		{
			// Assumes the main form's edit object is a GameObject; the cast throws otherwise.
			GameObject pObj = (GameObject) MainForm.GetEditObject();
			foreach (string s in pObj.Type.TextureSets)
				this.EditControl.Items.Add(s);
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
