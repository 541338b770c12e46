using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals.Messages
{
    /// <summary>
    /// A time (nanoseconds) of a composite session to put the cursor at.
    /// </summary>
    public sealed class CursorMessage
    {
        public CursorMessage(long time, ICompositeSessionController compositeSessionController)
        {
            Time = time;
            CompositeSessionController = compositeSessionController;
        }

        public long Time { get; }

        public ICompositeSessionController CompositeSessionController { get; }
    }
}
