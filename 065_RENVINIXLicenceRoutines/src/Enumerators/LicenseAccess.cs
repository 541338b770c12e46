namespace RENVINIX.LicenceRoutines.Enumerators
{
    /// <summary>
    /// Licence Access type
    /// </summary>
    internal enum LicenseAccess
    {
        /// <summary>
        /// Can use the application always
        /// </summary>
        Always = 0,
        /// <summary>
        /// The licence is not entered, or the value is incorrect.
        /// </summary>
        Blocked = 1,
        /// <summary>
        /// Can only use after date
        /// </summary>      
        Restricted = 2
    }
}
