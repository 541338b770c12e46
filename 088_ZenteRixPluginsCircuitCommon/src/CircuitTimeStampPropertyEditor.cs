/*
 * Property grid editor for circuit timestamps; its value cell uses the template registered under
 * this key.
 */
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ZenteRix.Plugins.Circuit.Common
{
    public sealed class CircuitTimeStampPropertyEditor : PropertyEditor
    {
        public CircuitTimeStampPropertyEditor()
        {
            ValueTemplateKey = "CircuitTimeStampPropertyEditorKey";
        }
    }
}
