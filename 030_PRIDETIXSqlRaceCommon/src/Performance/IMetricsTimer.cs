/*
 * Timer contract that logs elapsed time under a name and returns a double, or logs a supplied
 * value at a given timestamp.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    public interface IMetricsTimer
    {
        double LogTime(string name);
        void LogTime(string name, long timestamp, double val);
    }
}
