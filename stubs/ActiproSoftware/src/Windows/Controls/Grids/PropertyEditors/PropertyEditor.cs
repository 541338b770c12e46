// Stand-in for ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor (Actipro WPF property grid): an editor for a property's value, given as the template that shows it.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyEditors
{
    public class PropertyEditor : DependencyObject
    {
        public DataTemplate ValueTemplate { get; set; }

        /// <summary>
        /// The resource key of the value template, when the template is looked up in the resources.
        /// </summary>
        public object ValueTemplateKey { get; set; }
    }
}
