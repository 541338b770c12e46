using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Commands
{
    /// <summary>
    /// A command that runs an action; it can execute when no condition is given or the condition holds.
    /// CanExecuteChanged follows WPF's requery as well as <see cref="RaiseCanExecuteChanged"/>.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        private EventHandler canExecuteChanged;

        public event EventHandler CanExecuteChanged
        {
            add { canExecuteChanged += value; CommandManager.RequerySuggested += value; }
            remove { canExecuteChanged -= value; CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            execute();
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
