/*
 * Carries sample columns from a start time with a list of intervals. The parameters are named by a
 * list of identifiers, by a data format id, or both.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    public class SynchroData
    {
        public readonly IReadOnlyList<string> ParameterIdentifiers;
        public readonly ulong? DataFormatId;
        public readonly bool HasDataFormatId;
        public readonly ulong StartTime;
        /// <summary>
        /// A list where PeriodicData holds one value, so entries can differ from each other; its
        /// length is not checked against the columns.
        /// </summary>
        public readonly IReadOnlyList<uint> Intervals;
        public readonly IReadOnlyList<SampleColumn> SampleColumns;

        public SynchroData(ulong startTime, IReadOnlyList<uint> intervals,
            IReadOnlyList<SampleColumn> sampleColumns, bool hasDataFormatId, IReadOnlyList<string> parameterIdentifiers = null, ulong? dataFormatId = null)
        {
            ParameterIdentifiers = parameterIdentifiers;
            StartTime = startTime;
            Intervals = intervals;
            SampleColumns = sampleColumns;
            HasDataFormatId = hasDataFormatId;
            DataFormatId = dataFormatId;
        }
    }
}
