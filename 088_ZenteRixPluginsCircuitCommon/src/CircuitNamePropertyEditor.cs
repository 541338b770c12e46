/*
 * Property grid editor for circuit names; its value cell uses the template registered under this
 * key.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ZenteRix.Plugins.Circuit.Common
{
    public sealed class CircuitNamePropertyEditor : PropertyEditor
    {
        public CircuitNamePropertyEditor()
        {
            ValueTemplateKey = "CircuitNamePropertyEditorKey";
        }
    }
}
