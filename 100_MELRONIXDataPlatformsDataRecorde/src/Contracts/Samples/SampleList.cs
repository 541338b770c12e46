/*
 * Base for SampleRow and SampleColumn: a SampleType tag plus four typed sample lists. Nothing here
 * ties the tag to the lists, so a reader should pick the list by SampleType and expect the others
 * to be null when the caller left them out.
 */
using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Samples
{
    public abstract class SampleList
    {
        public readonly SampleType SampleType;
        public readonly IReadOnlyList<DoubleSample> DoubleSamples;
        public readonly IReadOnlyList<Int32Sample> Int32Samples;
        public readonly IReadOnlyList<BoolSample> BoolSamples;
        public readonly IReadOnlyList<StringSample> StringSamples;

        /// <summary>
        /// Protected, so instances come from derived types such as SampleRow and SampleColumn.
        /// </summary>
        protected SampleList(SampleType sampleType,
            IReadOnlyList<DoubleSample> doubleSamples,
            IReadOnlyList<Int32Sample> int32Samples,
            IReadOnlyList<BoolSample> boolSamples,
            IReadOnlyList<StringSample> stringSamples)
        {
            SampleType = sampleType;
            DoubleSamples = doubleSamples;
            Int32Samples = int32Samples;
            BoolSamples = boolSamples;
            StringSamples = stringSamples;
        }
    }
}
