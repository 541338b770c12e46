using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// The property grid's editor of colour properties: the colour as text (#AARRGGBB or a colour name),
    /// written back through the binding's colour conversion.
    /// </summary>
    public sealed class AtlasColorPropertyEditor : PropertyEditor
    {
        public AtlasColorPropertyEditor()
        {
            var textBox = new FrameworkElementFactory(typeof(TextBox));
            textBox.SetBinding(TextBox.TextProperty, new Binding("Value") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            ValueTemplate = new DataTemplate { VisualTree = textBox };
        }
    }
}
