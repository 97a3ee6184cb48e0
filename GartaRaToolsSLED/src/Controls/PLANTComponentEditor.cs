/*
 * Drop-down property editor that lets a node component pick one of the components of a shared
 * plant. The choices are filled from the static EditorPlant, and the property's current value is
 * preselected. When the edited object is a node component with an instanced-graph owner, that
 * owner is removed from the list. ExtractControlValues writes the chosen item back to the
 * property.
 */
using System.Windows.Forms;
using GartaRa.Common.Controls;
using GartaRa.Common.TypeEditors;
using GartaRa.Tools.SLED.Data;

namespace GartaRa.Tools.SLED.Controls
{
	public class PLANTComponentEditor : EnumEditorBase, ITypeEditor
	{
        /// <summary>
        /// Static and shared by every instance of this editor, so it must be set to the plant being
        /// edited before any editor fills its list.
        /// </summary>
        static PLANTPlant ms_kEditorPlant;
        public static PLANTPlant EditorPlant
        {
            get { return ms_kEditorPlant; }
            set { ms_kEditorPlant = value; }
        }

        public PLANTComponentEditor() :
            base()
        { }

        protected override void PopulateEnumOptions()
        {
            // Throws if EditorPlant has not been set, since its Components list is enumerated with
            // no null check.
            foreach (PLANTComponent kComponent in EditorPlant.Components)
            {
                this.EditControl.Items.Add(kComponent);
            }
        }

        protected override void PopulateControlValues()
        {
            // The owner is removed only when the edited object is a PLANTNodeComponent whose
            // InstancedGraphOwner is set; as a result a node cannot be assigned the component it
            // is instanced from.
            if (this.EditProperty.DataSource != null &&
                this.EditProperty.DataSource is PLANTNodeComponent &&
                (this.EditProperty.DataSource as PLANTNodeComponent).InstancedGraphOwner != null)
            {
                this.EditControl.Items.Remove((this.EditProperty.DataSource as PLANTNodeComponent).InstancedGraphOwner);
            }
            // If the current value is not among the remaining items, the list ends up with no
            // usable selection.
            this.EditControl.SelectedItem = this.EditProperty.Value;
        }
		/// <summary>
		/// Extract values from the control and place them in the edit target
		/// </summary>
		protected override void ExtractControlValues()
		{
			this.EditProperty.Value = this.EditControl.SelectedItem;
		}
	}
}
