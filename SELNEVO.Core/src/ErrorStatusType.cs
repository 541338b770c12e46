using System;

namespace SELNEVO.Core
{
    /// <summary>
    /// State of an error definition at a point in time: currently raised, logged (raised earlier
    /// and recorded), or both.
    /// </summary>
    [Flags]
    public enum ErrorStatusType
    {
        ErrorCurrent = 0x1,
        ErrorLogged = 0x2
    }
}
