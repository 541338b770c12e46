/*
 * A row-shaped SampleList used by RowData. It matches SampleColumn in all but its name and
 * defaults any omitted typed list to null.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public class SampleRow : SampleList
    {
        public SampleRow(SampleType sampleType,
            IReadOnlyList<DoubleSample> doubleSamples = null,
            IReadOnlyList<Int32Sample> int32Samples = null,
            IReadOnlyList<BoolSample> boolSamples = null,
            IReadOnlyList<StringSample> stringSamples = null)
            : base(sampleType, doubleSamples, int32Samples, boolSamples, stringSamples)
        {
        }
    }
}
