/*
 * Carries sample columns that start at one time and share one interval. The parameters are named
 * by a list of identifiers, by a data format id, or both.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    public class PeriodicData
    {
        public readonly IReadOnlyList<string> ParameterIdentifiers;
        public readonly ulong? DataFormatId;
        public readonly bool HasDataFormatId;
        public readonly ulong StartTime;
        /// <summary>
        /// A single uint interval for the whole packet; SynchroData carries a list of intervals
        /// instead.
        /// </summary>
        public readonly uint Interval;
        public readonly IReadOnlyList<SampleColumn> SampleColumns;

        public PeriodicData(ulong startTime, uint interval,
            IReadOnlyList<SampleColumn> sampleColumns, bool hasDataFormatId, IReadOnlyList<string> parameterIdentifiers = null, ulong? dataFormatId = null)
        {
            ParameterIdentifiers = parameterIdentifiers;
            StartTime = startTime;
            Interval = interval;
            SampleColumns = sampleColumns;
            HasDataFormatId = hasDataFormatId;
            DataFormatId = dataFormatId;
        }
    }
}
