// Stand-in for ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor (Actipro WPF property grid): an editor for a property's value, given as the template that shows it; a control, so that an editor with a look of its own shows where a view places it.
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyEditors
{
    public class PropertyEditor : Control
    {
        public DataTemplate ValueTemplate { get; set; }

        /// <summary>
        /// The resource key of the value template, when the template is looked up in the resources.
        /// </summary>
        public object ValueTemplateKey { get; set; }
    }
}
