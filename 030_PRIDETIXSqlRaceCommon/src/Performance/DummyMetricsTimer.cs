/*
 * Timer that measures nothing: LogTime always returns 0, and the timeseries overload discards its
 * arguments.
 */
namespace PRIDETIX.SqlRace.Common.Performance
{
    internal class DummyMetricsTimer : IMetricsTimer
    {
        public double LogTime(string name)
        {
            return 0;
        }

        public void LogTime(string name, long timestamp, double val)
        {
            
        }


    }
}
