namespace PRIDETIX.SqlRace.Common
{
    /// <summary>
    /// Push Event Parse Push Result
    /// </summary>
    public enum PushResult
    {
        /// <summary>
        /// Zero means no push outcome has been recorded yet.
        /// </summary>
        Unknown = 0x00,
        Add = 0x01,
        Overwrite = 0x02
    }
}
