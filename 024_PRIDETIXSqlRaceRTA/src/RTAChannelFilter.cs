namespace PRIDETIX.SqlRace.RTA;

/// <summary>
/// Filter options for channel read requests.
/// </summary>
public struct RTAChannelFilter
{
    /// <summary>
    /// Exclude row data (if only bounds are required)
    /// </summary>
    public bool ExcludeRowData { get; set; }
    /// <summary>
    /// Start time for channel data
    /// </summary>
    public long? StartTime { get; set; }
    /// <summary>
    /// End time for channel data
    /// </summary>
    public long? EndTime { get; set; }
}
