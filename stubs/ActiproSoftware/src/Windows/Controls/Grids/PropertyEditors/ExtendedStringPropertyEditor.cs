// Stand-in for ActiproSoftware.Windows.Controls.Grids.PropertyEditors.ExtendedStringPropertyEditor (Actipro WPF property grid): a text editor of a property with a button that runs the given command on the property; the editor is the property model (the value it is bound to, and that value as text) that its button hands on. Its template is in Themes/Generic.xaml.
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids.PropertyData;

namespace ActiproSoftware.Windows.Controls.Grids.PropertyEditors
{
    public class ExtendedStringPropertyEditor : PropertyEditor, IPropertyModel
    {
        public static readonly DependencyProperty ButtonCommandProperty = DependencyProperty.Register(nameof(ButtonCommand), typeof(ICommand), typeof(ExtendedStringPropertyEditor));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(ExtendedStringPropertyEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static ExtendedStringPropertyEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedStringPropertyEditor), new FrameworkPropertyMetadata(typeof(ExtendedStringPropertyEditor)));
        }

        /// <summary>
        /// The command the editor's button runs, with the edited property model as its parameter.
        /// </summary>
        public ICommand ButtonCommand
        {
            get => (ICommand)GetValue(ButtonCommandProperty);
            set => SetValue(ButtonCommandProperty, value);
        }

        /// <summary>
        /// The edited property's value (bound, two-way, to the property).
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string ValueAsString
        {
            get => Value?.ToString();
            set => Value = value;
        }
    }
}
