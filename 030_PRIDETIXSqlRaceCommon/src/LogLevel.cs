/*
 * Log severities ordered Trace (0) through Error (4), with NotSet fixed at 5 and Off at 6, so
 * comparisons by value follow that order.
 */
namespace PRIDETIX.SqlRace.Common
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        NotSet = 5,
        Off = 6
    }
}
