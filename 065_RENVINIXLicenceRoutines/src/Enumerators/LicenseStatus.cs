namespace RENVINIX.LicenceRoutines.Enumerators
{
    /// <summary>
    /// Licence status response options
    /// </summary>
    internal enum LicenseStatus
    {
        /// <summary>
        /// The licence is validated
        /// </summary>
        Validated = 0,
        /// <summary>
        /// The licence is invalid or has not been entered
        /// </summary>
        Invalid = 1,
        /// <summary>
        /// The trial licence has expired
        /// </summary>
        Expired = 2,
        /// <summary>
        /// The licence names the program but does not enable it
        /// </summary>
        NotSet = 3,
    }
}
