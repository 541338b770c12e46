/*
 * Property-grid editor that picks its value template through a fixed resource key instead of
 * building one in code.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
    internal sealed class LoadmapBucketsMinMaxPropertyEditor : PropertyEditor
    {
        public LoadmapBucketsMinMaxPropertyEditor() : base()
        {
            this.ValueTemplateKey = "LoadmapBucketsMinMaxPropertyEditorKey";
        }
    }
}
