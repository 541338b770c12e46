using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Workflows;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// The session service began to load the request's session.
    /// </summary>
    public sealed class SessionLoading : SignalBase<ISessionLoadRequest>
    {
        public SessionLoading(ISessionLoadRequest data)
            : base(data)
        {
        }
    }
}
