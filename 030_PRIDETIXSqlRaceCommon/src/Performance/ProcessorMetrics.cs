/*
 * Value type holding the percentage processor, user and privileged times of one named process.
 */
using System;

namespace PRIDETIX.SqlRace.Common.Performance
{
    internal struct ProcessorMetrics
    {
        /// <summary>
        /// The UInt64 values become floats, so values above 16,777,216 may be rounded; this()
        /// zero-initialises the struct before the properties are set.
        /// </summary>
        public ProcessorMetrics(string processName, UInt64 priviledgedTime, UInt64 processorTime, UInt64 userTime) : this()
        {
            this.ProcessName = processName;
            this.PercentPrivilegedTime = priviledgedTime;
            this.PercentProcessorTime = processorTime;
            this.PercentUserTime = userTime;
        }

        public ProcessorMetrics(string processName, float priviledgedTime, float processorTime, float userTime) : this()
        {
            this.ProcessName = processName;
            this.PercentPrivilegedTime = priviledgedTime;
            this.PercentProcessorTime = processorTime;
            this.PercentUserTime = userTime;
        }

        public string ProcessName { get; set; }
        public float PercentPrivilegedTime { get; set; }
        public float PercentProcessorTime { get; set; }
        public float PercentUserTime { get; set; }

        public override string ToString()
        {
            // Prints processor, user, then privileged time, for example app: 12.5, 10, 2.5.
            return $"{ProcessName}: {PercentProcessorTime}, {PercentUserTime}, {PercentPrivilegedTime}";
        }
    }
}
