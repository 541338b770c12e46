namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Where a recorder's settings are kept: on this machine or in the workbook.
    /// </summary>
    [System.Flags]
    public enum PersistenceLevel
    {
        /// <summary>
        /// Kept nowhere (the recorder is dropped from the lists).
        /// </summary>
        None = 0,

        Local = 1,
        Workbook = 2,

        /// <summary>
        /// Kept with the user's recorders.
        /// </summary>
        UserRecorders = 4,

        /// <summary>
        /// Kept with the recorders of the machine's dedicated recorder installation.
        /// </summary>
        System = 8
    }
}
