using System;
using System.Windows.Input;

namespace PRIDETIX.SqlRace.UI.Mvvm
{
    /// <summary>
    /// Command that runs an action; it can execute while the given condition holds (always, when
    /// no condition is given). WPF re-queries the condition through the command manager.
    /// </summary>
    internal class RelayCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public RelayCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute();

        public void Execute(object parameter) => execute();
    }
}
