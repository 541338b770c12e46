/*
 * Property grid editor for circuit paths; its value cell uses the template registered under this
 * key.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ZenteRix.Plugins.Circuit.Common
{
    public sealed class CircuitPathPropertyEditor : PropertyEditor
    {
        public CircuitPathPropertyEditor()
        {
            ValueTemplateKey = "CircuitPathPropertyEditorKey";
        }
    }
}
