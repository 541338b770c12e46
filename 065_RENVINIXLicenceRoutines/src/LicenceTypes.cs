namespace RENVINIX.LicenceRoutines
{
    /// <summary>
    /// Licence duration types
    /// </summary>
    public enum LicenceTypes
    {
        /// <summary>
        /// Explicit values fix each duration's number; reordering must keep them.
        /// </summary>
        Weekend = 0,
        Month = 1,
        Unlimited = 2
    }
}
