using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// One value of a parameter at a timestamp, with the status that tells whether it is a real sample.
    /// </summary>
    public readonly struct Sample
    {
        public Sample(long timestamp, double value, DataStatusType status)
        {
            Timestamp = timestamp;
            Value = value;
            Status = status;
        }

        public long Timestamp { get; }

        public double Value { get; }

        public DataStatusType Status { get; }

        /// <summary>
        /// True when the status carries one of the sample bits.
        /// </summary>
        public bool IsSample()
        {
            return Status.IsSample();
        }

        public override string ToString()
        {
            return $"{Timestamp}: {Value} ({Status})";
        }
    }
}
