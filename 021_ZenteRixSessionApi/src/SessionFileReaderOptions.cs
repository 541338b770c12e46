namespace ZenteRixSessionApi
{
    /// <summary>
    /// The options for opening session files
    /// </summary>
    public enum SessionFileReaderOptions : int
    {
        /// <summary>
        /// A single SSN or SSV session that will only be opened
        /// </summary>
        OpenCurrentFileOnly = 0,

        /// <summary>
        /// A multi SSN or SSV session and its children SSN or SSV files will be opened
        /// </summary>
        OpenSSVChildrenFiles = 1
    }
}
