/*
 * Carries sample rows with an explicit list of timestamps. The parameters are named by a list of
 * identifiers, by a data format id, or both.
 */
using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.DataPackets
{
    public class RowData
    {
        public readonly IReadOnlyList<string> ParameterIdentifiers;
        public readonly ulong? DataFormatId;
        public readonly bool HasDataFormatId;
        /// <summary>
        /// Times are listed one by one rather than derived from a start time and an interval as in
        /// PeriodicData; this count is not checked against the number of SampleRows.
        /// </summary>
        public readonly IReadOnlyList<ulong> Timestamps;
        public readonly IReadOnlyList<SampleRow> SampleRows;

        public RowData(IReadOnlyList<ulong> timestamps, IReadOnlyList<SampleRow> sampleRows, bool hasDataFormatId,
            IReadOnlyList<string> parameterIdentifiers = null, ulong? dataFormatId = null)
        {
            ParameterIdentifiers = parameterIdentifiers;
            Timestamps = timestamps;
            SampleRows = sampleRows;
            HasDataFormatId = hasDataFormatId;
            DataFormatId = dataFormatId;
        }
    }
}
