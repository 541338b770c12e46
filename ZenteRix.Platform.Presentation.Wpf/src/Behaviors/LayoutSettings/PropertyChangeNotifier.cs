using System;
using System.Windows;
using System.Windows.Data;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors.LayoutSettings
{
    /// <summary>
    /// Tells when a dependency property of an object changes, through a one-way binding to it.
    /// </summary>
    public sealed class PropertyChangeNotifier : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(object), typeof(PropertyChangeNotifier),
                new FrameworkPropertyMetadata(null, OnValueChanged));

        public PropertyChangeNotifier(DependencyObject propertySource, DependencyProperty property)
        {
            var binding = new Binding { Path = new PropertyPath(property), Mode = BindingMode.OneWay, Source = propertySource };
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        /// <summary>
        /// Raised when the watched property's value changes.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// The watched property's current value.
        /// </summary>
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyChangeNotifier)d).ValueChanged?.Invoke(d, EventArgs.Empty);
        }
    }
}
