namespace PRIDETIX.SqlRace.Common.Diagnostics
{
    /// <summary>
    /// Holds timing diagnostic data.
    /// </summary>
    internal class TimingsDiagnosticsData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimingsDiagnosticsData"/> class.
        /// </summary>
        /// <param name="methodName">The name of the method being timed.</param>
        /// <param name="entryTime">The time the timed event began.</param>
        /// <param name="exitTime">The time the timed event completed.</param>
        public TimingsDiagnosticsData(string methodName, long entryTime, long exitTime)
        {
            this.MethodName = methodName;
            this.EntryTime = entryTime;
            this.ExitTime = exitTime;
        }

        /// <summary>
        /// Gets or sets the name of the method being timed.
        /// </summary>
        /// <value>The name of the method being timed.</value>
        public string MethodName { get; set; }

        /// <summary>
        /// Gets or sets the time the timed event began.
        /// </summary>
        /// <value>The entry time.</value>
        public long EntryTime { get; set; }

        /// <summary>
        /// Gets or sets the time the timed event completed.
        /// </summary>
        /// <value>The exit time.</value>
        public long ExitTime { get; set; }

        /// <summary>
        /// Gets the time taken by the timed event.
        /// </summary>
        /// <value>The elapsed time.</value>
        public long Elapsed
        {
            // Both times must come from the same nanosecond clock; for example entry 1000 and exit
            // 1750 give 750. If exit precedes entry the result is negative.
            get { return this.ExitTime - this.EntryTime; }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format("{0},{1},{2}", this.MethodName, this.EntryTime, this.Elapsed);
        }
    }
}
