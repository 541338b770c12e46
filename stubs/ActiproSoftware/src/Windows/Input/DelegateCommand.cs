// Stand-in for ActiproSoftware.Windows.Input.DelegateCommand<T> (Actipro WPF controls): a command that runs a delegate with its typed parameter.
using System;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Input
{
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> executeAction;

        public DelegateCommand(Action<T> executeAction)
        {
            this.executeAction = executeAction ?? throw new ArgumentNullException(nameof(executeAction));
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// The command runs for any parameter that is a T, or for no parameter when T accepts null.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return parameter is T || (parameter == null && default(T) == null);
        }

        public void Execute(object parameter)
        {
            executeAction((T)parameter);
        }
    }
}
