/*
 * Behavior for a DataGrid that runs a bound command, with the bound CommandParameter, whenever
 * keyboard focus moves into the grid or any element inside it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.Alarm.Views.Behaviors
{
    internal sealed class DatagridActivationBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Defaults to null, so a behavior without a bound command does nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(nameof(Command), typeof(ICommand), typeof(DatagridActivationBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(nameof(CommandParameter), typeof(object), typeof(DatagridActivationBehavior), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.IsKeyboardFocusWithinChanged += OnIsKeyboardFocusWithinChanged;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.IsKeyboardFocusWithinChanged -= this.OnIsKeyboardFocusWithinChanged;
            base.OnDetaching();
        }

        private void OnIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as DataGrid;
            // The event fires for both gaining and losing focus-within; only the change to true is
            // acted on, so leaving the grid runs nothing, and moving focus between cells inside
            // the grid does not raise it again.
            if (control?.IsKeyboardFocusWithin != true)
            {
                return;
            }

            var command = this.Command;
            if (command == null)
            {
                return;
            }

            var parameter = this.CommandParameter;
            // CanExecute is asked with the same parameter that Execute will get, and a false
            // result skips the call without feedback.
            if (!command.CanExecute(parameter))
            {
                return;
            }

            command.Execute(parameter);
        }
    }
}
