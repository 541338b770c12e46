using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Api.Presentation.CommandSignalHandlers
{
    /// <summary>
    /// A command that displays share (print, print preview), run for the display that asks for it; a display offers it
    /// after registering the handler (<see cref="DisplayViewModelBase"/>'s RegisterCommandSignalHandlers).
    /// </summary>
    public interface IDisplayViewModelCommandSignalHandler
    {
        /// <summary>
        /// The command's name, under which the display offers it.
        /// </summary>
        string CommandName { get; }

        void Execute(IDisplayViewModel displayViewModel);
    }
}
