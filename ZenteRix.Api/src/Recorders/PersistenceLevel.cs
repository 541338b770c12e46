namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Where a recorder's settings are kept: on this machine or in the workbook.
    /// </summary>
    public enum PersistenceLevel
    {
        Local = 1,
        Workbook = 2,

        /// <summary>
        /// Kept with the user's recorders.
        /// </summary>
        UserRecorders = 4
    }
}
