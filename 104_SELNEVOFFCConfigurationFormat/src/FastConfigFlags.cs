using System;

namespace SELNEVO.FFC.Configuration.Format
{
    /// <summary>
    /// Flags to be used when loading a fast config object
    /// </summary>
    [Flags]
    public enum FastConfigFlags
    {
        /// <summary>
        /// All configuration is loaded without exception
        /// </summary>
        None = 0x00000000,
        /// <summary>
        /// This is a single bit, so it can be combined with other flags added later.
        /// </summary>
        HasSourceChannels = 0x00000001
    }
}
