using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals.Messages
{
    /// <summary>
    /// A time range (nanoseconds) of a composite session for the timeline to show.
    /// </summary>
    public sealed class TimeBaseMessage
    {
        public TimeBaseMessage(long startTime, long endTime, ICompositeSessionController compositeSessionController)
        {
            StartTime = startTime;
            EndTime = endTime;
            CompositeSessionController = compositeSessionController;
        }

        public long StartTime { get; }

        public long EndTime { get; }

        public ICompositeSessionController CompositeSessionController { get; }
    }
}
