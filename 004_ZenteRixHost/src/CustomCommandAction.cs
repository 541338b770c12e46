/*
 * A XAML trigger action that runs a bound ICommand when its trigger fires. A non-null
 * CommandParameter is passed to CanExecute and Execute; otherwise the parameter supplied by the
 * trigger is passed. The command runs only if CanExecute allows it.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Host
{
    internal sealed class CustomCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CustomCommandAction), null);

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomCommandAction), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void Invoke(
            object parameter)
        {
            // Nothing happens while the action is not attached to an element or has no command
            // bound.
            if (AssociatedObject == null)
            {
                return;
            }

            var command = Command;

            if (command == null)
            {
                return;
            }

            if (CommandParameter == null)
            {
                if (command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            }
            else if (command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }
}
