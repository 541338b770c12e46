namespace PRIDETIX.SqlRace.RTA;

/// <summary>
/// Filter options for event read requests.
/// </summary>
public struct RTAEventsFilter
{
    /// <summary>
    /// Start time for event data
    /// </summary>
    public long? StartTime { get; set; }
    /// <summary>
    /// End time for event data
    /// </summary>
    public long? EndTime { get; set; }
}
