namespace SELNEVO.Configuration
{
    /// <summary>
    /// Defines the relative priorities of an event that was sent from the flight software.
    /// </summary>
    public enum EventPriority : byte
    {
        /// <summary>
        /// High priority events relate to situations the spacecraft may have encountered
        /// such as a failure, counts exceeding pre-set limits, altitude excursions, entering
        /// safe mode, etc.
        /// </summary>
        High = 0,

        /// <summary>
        /// Medium priority events relate to actions that the spacecraft has done in response to
        /// other events, such as turning on two redundent systems in response to a single failure,
        /// so we can check the health of those systems, etc.
        /// These are the essential events that should be inspected when running an automated
        /// analysis over the telemetry.
        /// </summary>
        Medium = 1,

        /// <summary>
        /// Low priority events are from normal operations, such as starting or ending a science
        /// observation 
        /// </summary>
        Low = 2,

        /// <summary>
        /// Debug priority events represent traces, notes and other information that is only
        /// useful while debugging the flight software implementation.  These events are only
        /// sent in pre-launch test configurations and are not sent from the spacecraft after
        /// launch.
        /// </summary>
        Debug = 3
    }
}
