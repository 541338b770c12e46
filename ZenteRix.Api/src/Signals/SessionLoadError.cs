using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A load request failed: the session was not loaded.
    /// </summary>
    public sealed class SessionLoadError : SignalBase
    {
        public SessionLoadError(ISessionLoadResult sessionLoadResult)
        {
            SessionLoadResult = sessionLoadResult;
        }

        public ISessionLoadResult SessionLoadResult { get; }
    }
}
