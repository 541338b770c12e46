using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals.Messages
{
    /// <summary>
    /// A lap of a composite session to move the timeline to.
    /// </summary>
    public sealed class LapMessage
    {
        public LapMessage(int lapId, SessionKey sessionKey, ICompositeSessionController compositeSessionController)
        {
            LapId = lapId;
            SessionKey = sessionKey;
            CompositeSessionController = compositeSessionController;
        }

        public int LapId { get; }

        public SessionKey SessionKey { get; }

        public ICompositeSessionController CompositeSessionController { get; }
    }
}
