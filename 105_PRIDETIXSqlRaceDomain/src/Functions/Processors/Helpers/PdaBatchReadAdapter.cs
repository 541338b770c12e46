/*
 * Hands out a parameter's samples one at a time while fetching them from the data access in
 * batches chosen by subclasses. The first read loads a batch from CalculationStartTime. Once a
 * batch is used up, the next batch starts one unit after its last timestamp. An empty
 * ParameterValues signals that no samples remain. ResetBatch drops the current batch so that
 * reading restarts from the start time.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors.Helpers
{
    internal abstract class PdaBatchReadAdapter
    {
        private const int SampleStep = 1;

        private readonly ParameterDataAccessBase parameterDataAccess;
        private int currentSample;
        private ParameterValues samples;

        protected abstract long CalculationStartTime { get; }

        protected abstract ParameterValues GetSamplesForBatch(ParameterDataAccessBase parameterDataAccess, long batchStartTime);

        protected PdaBatchReadAdapter(ParameterDataAccessBase parameterDataAccess)
        {
            this.parameterDataAccess = parameterDataAccess;
        }

        /// <summary>
        /// Counts as the end only when a non-empty batch is loaded and every sample in it has been
        /// handed out.
        /// </summary>
        private bool IsAtEndOfCurrentSampleSet => SamplesAreLoaded && currentSample == samples.SampleCount;
        private bool SamplesAreLoaded => (samples?.SampleCount ?? 0) > 0;

        public ParameterValues GetNextSamples()
        {
            return GetNextSamples(new ParameterValuesTemplate
            {
                Data = new double[SampleStep],
                Timestamp = new long[SampleStep],
                DataStatus = new DataStatusType[SampleStep]
            });
        }

        /// <summary>
        /// Only index 0 of the template's three arrays is written, so each array needs at least one
        /// element.
        /// </summary>
        public ParameterValues GetNextSamples(ParameterValuesTemplate template)
        {
            if (samples == null)
            {
                samples = GetSamplesForBatch(parameterDataAccess, CalculationStartTime);
            }

            if (IsAtEndOfCurrentSampleSet)
            {
                LoadNextBatchOfSamples();
            }

            // When a fresh batch comes back empty, there is nothing left to read.
            if (!SamplesAreLoaded)
            {
                return new ParameterValues();
            }

            template.Data[0] = samples.Data[currentSample];
            template.Timestamp[0] = samples.Timestamp[currentSample];
            template.DataStatus[0] = samples.DataStatus[currentSample];
            currentSample++;
            
            var nextSample = new ParameterValues {SampleCount = 1};
            nextSample.AssignData(SampleStep, template.Data, template.Timestamp, template.DataStatus);

            return nextSample;
        }

        protected void ResetBatch()
        {
            samples = null;
            currentSample = 0;
        }

        private void LoadNextBatchOfSamples()
        {
            // Adding 1 keeps the last sample from being read twice; if the last timestamp is 5000,
            // the next batch starts at 5001.
            var nextBatchStartTime = samples.Timestamp[samples.SampleCount - 1] + 1;
            samples = GetSamplesForBatch(parameterDataAccess, nextBatchStartTime);
            currentSample = 0;
        }
    }
}
