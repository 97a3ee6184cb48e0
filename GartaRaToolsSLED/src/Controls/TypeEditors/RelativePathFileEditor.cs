/*
 * Extends the base file editor so that, once the base class extracts the control's value, that
 * value is passed through FileHelper.CreateRelativePath and written back to the edited property.
 */
namespace GartaRa.Tools.SLED.Controls.TypeEditors
{
    public class RelativePathFileEditor : GartaRa.Common.TypeEditors.FileEditor
    {
        public RelativePathFileEditor()
            : base()
        {
        }

        public RelativePathFileEditor(bool bSaveDialog)
            : base(bSaveDialog)
        {
        }

        public RelativePathFileEditor(string sFilter)
            : base(sFilter)
        {
        }

        public RelativePathFileEditor(bool bSaveDialog, string sFilter)
            : base(bSaveDialog, sFilter)
        {
        }

        protected override void ExtractControlValue()
        {
            // This must run first, because the next line reads the value that this call leaves in
            // EditProperty.Value and casts it to string.
            base.ExtractControlValue();

            EditProperty.Value = GartaRa.Tools.SLED.Common.FileHelper.CreateRelativePath((string)EditProperty.Value);
        }
    }
}
