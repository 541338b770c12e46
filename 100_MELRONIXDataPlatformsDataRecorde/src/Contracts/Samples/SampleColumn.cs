/*
 * A column-shaped SampleList used by PeriodicData and SynchroData. It adds nothing to the base and
 * defaults any typed list the caller omits to null.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public class SampleColumn : SampleList
    {
        public SampleColumn(SampleType sampleType,
            IReadOnlyList<DoubleSample> doubleSamples = null,
            IReadOnlyList<Int32Sample> int32Samples = null,
            IReadOnlyList<BoolSample> boolSamples = null,
            IReadOnlyList<StringSample> stringSamples = null)
            : base(sampleType, doubleSamples, int32Samples, boolSamples, stringSamples)
        {
        }
    }
}
