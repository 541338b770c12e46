/*
 * Adapts delegates to WPF's ICommand, either without a parameter or with the command parameter
 * passed through. Each constructor fills only its own pair of delegates, so Execute and CanExecute
 * call only the set that was given.
 */
using System;
using System.Windows.Input;

namespace ZenteRix.WatchdogHost
{
    internal sealed class Command : ICommand
    {
        private readonly Action action;
        private readonly Action<object> actionAndParameter;
        private readonly Func<bool> actionCanExecute;
        private readonly Func<object, bool> actionCanExecuteAndParameter;

        public Command(Action action, Func<bool> actionCanExecute=null)
        {
            this.action = action;
            this.actionCanExecute = actionCanExecute;
        }

        public Command(Action<object> action, Func<object, bool> actionCanExecuteAndParameter=null)
        {
            this.actionAndParameter = action;
            this.actionCanExecuteAndParameter= actionCanExecuteAndParameter;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// A missing predicate gives null, and null != false is true, so a missing predicate counts
        /// as allowed. The command is executable unless a given predicate returns false.
        /// </summary>
        public bool CanExecute(object parameter) => actionCanExecute?.Invoke() != false && actionCanExecuteAndParameter?.Invoke(parameter) != false;

        public void Execute(object parameter)
        {
            action?.Invoke();
            actionAndParameter?.Invoke(parameter);
        }

        /// <summary>
        /// CanExecuteChanged is raised only here, so callers must call this whenever the
        /// predicate's inputs change.
        /// </summary>
        public void FireExecuteChanged() => CanExecuteChanged?.Invoke(this, new EventArgs());
    }
}
