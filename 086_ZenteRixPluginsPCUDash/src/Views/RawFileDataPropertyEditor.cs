/*
 * Property grid editor whose only job is to name the resource key of the template used to show its
 * value.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ZenteRix.Plugins.PCUDash.Views
{
    internal sealed class RawFileDataPropertyEditor : PropertyEditor
    {
        public RawFileDataPropertyEditor()
        {
            this.ValueTemplateKey = "RawFileDataPropertyEditorKey";
        }
    }
}
