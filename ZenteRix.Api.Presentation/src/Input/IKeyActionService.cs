using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// The common key commands of displays of a view model type.
    /// </summary>
    public interface IKeyActionService
    {
        /// <summary>
        /// The parameter browser key opens the browser for the focused display of the type.
        /// </summary>
        void RegisterParameterBrowserKeyHandler<TViewModel>();

        /// <summary>
        /// The display properties key opens the properties of the focused display of the type.
        /// </summary>
        void RegisterDisplayPropertiesKeyHandler<TViewModel>();

        /// <summary>
        /// Runs the command (resolved from the container) when the key with the modifiers is pressed.
        /// </summary>
        void RegisterCommand<TCommand>(Guid pluginIdentifier, Key key, ModifierKeys modifiers) where TCommand : ICommand;
    }
}
