/*
 * Behavior for any Control that runs a bound command with its CommandParameter when the control is
 * double-clicked with the left mouse button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.Alarm.Views.Behaviors
{
    internal sealed class MouseLeftDoubleClickBehavior : Behavior<Control>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.RegisterAttached(nameof(Command), typeof(ICommand), typeof(MouseLeftDoubleClickBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.RegisterAttached(nameof(CommandParameter), typeof(object), typeof(MouseLeftDoubleClickBehavior), new PropertyMetadata(null));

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
            this.AssociatedObject.MouseDoubleClick += OnMouseDoubleClick;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.MouseDoubleClick -= OnMouseDoubleClick;
            base.OnDetaching();
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // MouseDoubleClick is raised for any button, so right and middle double-clicks are
            // filtered out here; the event is not marked handled, so other listeners still receive
            // it.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            var command = this.Command;
            if (command == null)
            {
                return;
            }
            var parameter = this.CommandParameter;
            // A null command or a false CanExecute for the current parameter ends the handler
            // without any feedback.
            if (!command.CanExecute(parameter))
            {
                return;
            }
            command.Execute(parameter);
        }
    }
}
