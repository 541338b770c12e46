// Stand-in for ActiproSoftware.Windows.Controls.Grids.PropertyEditors.ExtendedStringPropertyEditor (Actipro WPF property grid): a text editor of a property with a button that runs the given command on the property.
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyEditors
{
    public class ExtendedStringPropertyEditor : PropertyEditor
    {
        /// <summary>
        /// The command the editor's button runs, with the edited property model as its parameter.
        /// </summary>
        public ICommand ButtonCommand { get; set; }
    }
}
