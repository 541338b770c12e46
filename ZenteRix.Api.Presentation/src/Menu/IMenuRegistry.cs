using System;
using System.Windows.Input;

namespace ZenteRix.Api.Presentation.Menu
{
    /// <summary>
    /// Registers main menu items by path (top-level menu first; a leaf named as the separator resource is a
    /// separator), ordered within their parent by <c>order</c>, under the identifier of their owner.
    /// </summary>
    public interface IMenuRegistry
    {
        void Register(Guid identifier, ICommand command, int order, params string[] path);

        /// <summary>
        /// Registers an item whose command the registry creates (with the services its constructor takes).
        /// </summary>
        void Register<TCommand>(Guid identifier, int order, params string[] path) where TCommand : ICommand;

        /// <summary>
        /// As <see cref="Register{TCommand}(Guid, int, string[])"/>, showing the key that runs the command.
        /// </summary>
        void Register<TCommand>(Guid identifier, string inputGestureText, int order, params string[] path) where TCommand : ICommand;

        void Register(Guid identifier, ICommand command, string inputGestureText, bool isEnabled, bool isCheckable, int order,
            params string[] path);

        /// <summary>
        /// Registers an item whose command the registry creates, with its input gesture text and state.
        /// </summary>
        void Register<TCommand>(Guid identifier, string inputGestureText, bool isEnabled, bool isCheckable, int order, params string[] path)
            where TCommand : ICommand;

        void Register(Guid identifier, ICommand command, object commandParameter, string inputGestureText, bool isEnabled,
            bool isCheckable, int order, params string[] path);

        /// <summary>
        /// Removes every item registered under the identifier.
        /// </summary>
        void Unregister(Guid identifier);
    }
}
