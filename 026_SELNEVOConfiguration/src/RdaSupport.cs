namespace SELNEVO.Configuration
{
    /// <summary>
    /// Defines whether or not the defition can be supported by a Real-time Data Access object.
    /// </summary>
    public enum RdaSupport
    {
        /// <summary>
        /// This defintion can be supported by a Real-time Data Access object.
        /// </summary>
        Supported,

        /// <summary>
        /// This defintion cannot be supported by a Real-time Data Access object.
        /// </summary>
        NotSupported
    }
}
