using SELNEVO.Core;

namespace ZenteRix.Api.Data
{
    /// <summary>
    /// A lap of a session; the end time and lap time are missing for the lap in progress.
    /// </summary>
    public interface ILap
    {
        int LapId { get; }

        SessionKey SessionKey { get; }

        string Name { get; }

        short Number { get; }

        long StartTime { get; }

        long? EndTime { get; }

        long? LapTime { get; }

        TriggerSource TriggerSource { get; }

        /// <summary>
        /// Unique among the laps of a composite session.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Whether the lap counts (for the fastest lap and the lap statistics).
        /// </summary>
        bool IsSignificantLap { get; }

        /// <summary>
        /// Whether the lap is the fastest counting lap of its composite session.
        /// </summary>
        bool IsFastest { get; }
    }
}
