using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Commands
{
    /// <summary>
    /// A command class: executable unless <see cref="CanExecute"/> says otherwise; CanExecuteChanged follows WPF's
    /// requery.
    /// </summary>
    public abstract class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public abstract void Execute(object parameter);
    }
}
