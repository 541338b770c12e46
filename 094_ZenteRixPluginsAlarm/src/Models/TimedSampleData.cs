/*
 * Immutable single sample made of a timestamp, a value and its data status, all set once in the
 * constructor.
 */
using SELNEVO.Core;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class TimedSampleData
    {
        public TimedSampleData(long timeNs, double data, DataStatusType dataStatus)
        {
            this.TimeNs = timeNs;
            this.Data = data;
            this.DataStatus = dataStatus;
        }

        public double Data { get; }

        public DataStatusType DataStatus { get; }

        public long TimeNs { get; }
    }
}
