using System;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// The key commands that one view model handles, by command id; disposing it removes its handlers.
    /// </summary>
    public interface IKeyHandlingService : IDisposable
    {
        void RegisterKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler);

        /// <summary>
        /// Registers the handler; with <paramref name="isGlobal"/> the key reaches it whichever view model
        /// has the focus, and the handler checks the key's view model itself.
        /// </summary>
        void RegisterKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler, bool isGlobal);

        /// <summary>
        /// Registers a handler that runs only for a key that came to this service's own display (the one with the
        /// focus), not for every display that registered the command.
        /// </summary>
        void RegisterSingleDisplayKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler);

        /// <summary>
        /// As above; with <paramref name="isGlobal"/> the key need not come from the main window.
        /// </summary>
        void RegisterSingleDisplayKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler, bool isGlobal);


        /// <summary>
        /// Raised before a key goes to the command handlers; a handler that sets IsSuppressed keeps the key
        /// from them.
        /// </summary>
        event EventHandler<KeyInputInfo> PreviewKeyHandler;
    }
}
