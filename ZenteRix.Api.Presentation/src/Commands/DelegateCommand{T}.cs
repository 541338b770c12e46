using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Commands
{
    /// <summary>
    /// A command that runs an action on its parameter (a parameter of another type is passed as the default
    /// of <typeparamref name="T"/>); it can execute when no condition is given or the condition holds.
    /// CanExecuteChanged follows WPF's requery as well as <see cref="RaiseCanExecuteChanged"/>.
    /// </summary>
    public class DelegateCommand<T> : IDelegateCommand<T>
    {
        private readonly Action<T> execute;
        private readonly Func<T, bool> canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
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
            return canExecute == null || canExecute(Cast(parameter));
        }

        public void Execute(object parameter)
        {
            execute(Cast(parameter));
        }

        public void RaiseCanExecuteChanged()
        {
            canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private static T Cast(object parameter)
        {
            return parameter is T value ? value : default;
        }
    }
}
