/*
 * Forwards log messages to the common Log class, converting the event type by its numeric value.
 */
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    public static class Logger
    {
        public static void Write(LogEventType logEventType, string message)
        {
            Log.Write((LoggerEventType)logEventType, message);
        }
    }
}
