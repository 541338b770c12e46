/*
 * Log levels marked Obsolete, so any use raises an obsolete warning at build time.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
   
    [Obsolete("Deprecated - use LoggerEventType and Log class in PRIDETIX.SqlRace.Common.")]
    public enum LogEventType
    {
        Verbose,
        Information,
        Warning,
        Error,
    }
}
