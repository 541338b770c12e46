using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Status;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// <see cref="ISessionReferenceService"/>: takes a text for a session reference only when it has the form of
    /// <see cref="SessionReferenceText"/>; why another text is not one goes to the status bar when a signal bus is given.
    /// </summary>
    public sealed class SessionReferenceService : ISessionReferenceService
    {
        public bool TryParseSessionReference(string text, ISignalBus signalBus, ref SessionReference sessionReference)
        {
            if (!SessionReferenceText.TryRead(text, out _, out var reason))
            {
                signalBus?.SendStatusMessage("Not a session reference: " + reason, StatusMessageState.Info);
                return false;
            }

            sessionReference = new SessionReference(text);
            return true;
        }
    }
}
