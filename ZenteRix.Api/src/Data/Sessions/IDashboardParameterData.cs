namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A parameter of a dashboard live session: its latest raw and converted values and their time.
    /// </summary>
    public interface IDashboardParameterData
    {
        string Name { get; }

        string RawData { get; set; }

        string PreviousRawData { get; set; }

        string ConvertedValue { get; set; }

        long Timestamp { get; set; }

        bool IsLinkParameter { get; set; }

        /// <summary>
        /// Whether the value is too old at the session's end time.
        /// </summary>
        bool IsStale(long sessionEndTime);
    }
}
