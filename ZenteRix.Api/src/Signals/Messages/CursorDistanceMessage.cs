using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Api.Signals.Messages
{
    /// <summary>
    /// A distance to put the cursor at: into the given lap, or from the session start when there is no lap.
    /// </summary>
    public sealed class CursorDistanceMessage
    {
        public CursorDistanceMessage(double distance, ICompositeSessionController compositeSessionController, short? lapNumber)
        {
            Distance = distance;
            CompositeSessionController = compositeSessionController;
            LapNumber = lapNumber;
        }

        public double Distance { get; }

        public ICompositeSessionController CompositeSessionController { get; }

        public short? LapNumber { get; }
    }
}
