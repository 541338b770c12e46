using PRIDETIX.SqlRace.Domain.Enumerators;
using DataStatusType = SELNEVO.Core.DataStatusType;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline {
    /// <summary>
    /// Represents aggregated data
    /// </summary>
    internal struct MinimumMaximumSample {
        private readonly long timestamp;
        private readonly double minimumValue;
        private readonly double maximumValue;
        /// <summary>
        /// Status is the only field left writable, so it can be set after construction while time,
        /// minimum and maximum stay fixed.
        /// </summary>
        private DataStatusType status;

        /// <summary>
        /// Initialises a new instance of the <see cref="MinimumMaximumSample"/> structure.
        /// </summary>
        public MinimumMaximumSample(long timestamp, double minimumValue, double maximumValue, DataStatusType status) {
            this.timestamp = timestamp;
            this.minimumValue = minimumValue;
            this.maximumValue = maximumValue;
            this.status = status;
        }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public DataStatusType Status { get { return status; } set { status = value; } }
        /// <summary>Maximum Value</summary>
        public double MaximumValue { get { return maximumValue; } }
        /// <summary>Minimum Value</summary>
        public double MinimumValue { get { return minimumValue; }  }
       /// <summary>
       /// Gets the timestamp.
       /// </summary>
       /// <value>
       /// The timestamp.
       /// </value>
       public long Timestamp { get { return timestamp; } }
    }
}
