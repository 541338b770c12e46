using SELNEVO.Core;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals.Messages
{
    /// <summary>
    /// Two laps of a composite session: the timeline shows from the first to the second.
    /// </summary>
    public sealed class LapsMessage
    {
        public LapsMessage(int firstLapId, SessionKey firstSessionKey, int lastLapId, SessionKey lastSessionKey, ICompositeSessionController compositeSessionController)
        {
            FirstLapId = firstLapId;
            FirstSessionKey = firstSessionKey;
            LastLapId = lastLapId;
            LastSessionKey = lastSessionKey;
            CompositeSessionController = compositeSessionController;
        }

        public int FirstLapId { get; }

        public SessionKey FirstSessionKey { get; }

        public int LastLapId { get; }

        public SessionKey LastSessionKey { get; }

        public ICompositeSessionController CompositeSessionController { get; }
    }
}
