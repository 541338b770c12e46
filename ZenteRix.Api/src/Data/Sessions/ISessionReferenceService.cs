using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Data.Sessions
{
    public interface ISessionReferenceService
    {
        /// <summary>
        /// Reads a session reference from text; a text that is not one is reported on the signal bus and false returned.
        /// </summary>
        bool TryParseSessionReference(string text, ISignalBus signalBus, ref SessionReference sessionReference);
    }
}
