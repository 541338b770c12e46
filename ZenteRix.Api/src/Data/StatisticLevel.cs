namespace ZenteRix.Api.Data
{
    /// <summary>
    /// The range statistics are taken over: the whole session or the lap.
    /// </summary>
    public enum StatisticLevel
    {
        Session,
        Lap,

        /// <summary>
        /// Each lap of the session a display works on.
        /// </summary>
        WorkSession
    }
}
