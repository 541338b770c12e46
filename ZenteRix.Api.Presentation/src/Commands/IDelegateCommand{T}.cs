using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Commands
{
    /// <summary>
    /// A command that runs an action with a parameter of <typeparamref name="T"/>.
    /// </summary>
    public interface IDelegateCommand<T> : ICommand
    {
        /// <summary>
        /// Tells the command's users to ask whether it can run again.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
