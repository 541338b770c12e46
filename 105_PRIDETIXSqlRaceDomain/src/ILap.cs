namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A lap within a session or a composite session. EndTime stays null until the lap is closed.
    /// </summary>
    public interface ILap
    {
        /// <summary>
        /// Flag used to control whether this lap should be included in calculation of fastest lap.
        /// </summary>
        bool CountForFastestLap { get; set; }

        /// <summary>
        /// The ending timestamp, nullable as it may not be assigned.
        /// </summary>
        long? EndTime { get; set; }

        /// <summary>
        /// The UnbundedEndTime allows you to get the true end time even when the EndTime is set on the composite lap.
        /// </summary>
        long? EndTimeUnbounded { get; }

        /// <summary>
        /// Read-only identifier of the lap.
        /// </summary>
        int LapId { get; }

        /// <summary>
        /// returns the LapTime for the lap.
        /// Composite laps may choose to support element-wise resolution of this property.
        /// </summary>
        long? LapTime { get; }

        /// <summary>
        /// Display name of the lap.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets the number of the lap
        /// </summary>
        short Number { get; set; }

        /// <summary>
        /// The starting timestamp.
        /// </summary>
        long StartTime { get; set; }

        /// <summary>
        /// Gets the time range of the lap.
        /// </summary>
        TimeRange? TimeRange { get; }

        /// <summary>
        /// The source used to trigger this lap; this may be 0 if not assigned.
        ///
        /// Composite laps may choose to support element-wise resolution of this property;
        /// also the underlying laps may have different trigger sources.
        /// </summary>
        byte TriggerSource { get; set; }

        /// <summary>
        /// Returns the Lap data in the following csv format:
        /// Name, LapNo, StartTime, EndTime
        /// </summary>
        string ToString();
    }
}
