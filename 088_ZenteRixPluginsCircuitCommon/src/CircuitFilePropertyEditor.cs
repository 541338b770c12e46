/*
 * Property grid editor whose value cell uses the template registered under this key.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ZenteRix.Plugins.Circuit.Common
{
    public sealed class CircuitFilePropertyEditor : PropertyEditor
    {
        public CircuitFilePropertyEditor()
        {
            ValueTemplateKey = "CircuitFilePropertyEditorKey";
        }
    }
}
