using System;

namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// The key commands that one view model handles, by command id; disposing it removes its handlers.
    /// </summary>
    public interface IKeyHandlingService : IDisposable
    {
        void RegisterKeyInputHandler(Guid commandId, EventHandler<KeyInputInfo> handler);
    }
}
