namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    /// <summary>
    /// Holds PDA timing diagnostic data.
    /// </summary>
    internal class PdaTimingsDiagnosticsData : TimingsDiagnosticsData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdaTimingsDiagnosticsData"/> class.
        /// </summary>
        /// <param name="methodName">The name of the method being timed.</param>
        /// <param name="entryTime">The time the timed event began.</param>
        /// <param name="exitTime">The time the timed event completed.</param>
        /// <param name="samplesRequested">The samples requested by the method.</param>
        public PdaTimingsDiagnosticsData(string methodName, long entryTime, long exitTime, long samplesRequested)
            : base(methodName, entryTime, exitTime)
        {
            // Summed per method in each write interval, giving the SamplesRequested column.
            this.SamplesRequested = samplesRequested;
        }

        /// <summary>
        /// Gets or sets the 'SamplesRequestsed'.
        /// </summary>
        /// <value>The samples requested.</value>
        public long SamplesRequested { get; set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Elapsed is written rather than the exit time; for example entry 100 and exit 250
            // give "Name,100,150,SamplesRequested".
            return string.Format("{0},{1},{2},{3}", this.MethodName, this.EntryTime, this.Elapsed, this.SamplesRequested);
        }
    }
}
