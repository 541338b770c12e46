/*
 * Reads samples from each source parameter data access into a pooled sample collection, keyed by
 * parameter identifier. For each source, CreateSampleArray reads batches of at most 5000 samples
 * into three shared buffers and turns the accepted ones into Sample objects. CanAddSample keeps
 * timestamps strictly rising going forward and strictly falling going backward. Forward reads may
 * repeat, each resuming after the previous batch's last timestamp, until a batch is empty, the end
 * time is reached or a fixed count is met.
 */
namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System;
    using System.Collections.Generic;

    using SELNEVO.Core;
    using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
    using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
    using PRIDETIX.SqlRace.Enumerators;

    internal sealed class SourceSampleArrayBuilder
    {
        #region Fields

        private const int ArraySize = 5000;

        private readonly ISampleArrayFactory sampleArrayFactory;

        /// <summary>
        /// Buffers reused by every read of every source: each batch overwrites the previous one, so
        /// samples become Sample objects before the next read.
        /// </summary>
        private readonly double[] pdaData = new double[ArraySize];

        private readonly DataStatusType[] pdaStatus = new DataStatusType[ArraySize];

        private readonly long[] pdaTimestamps = new long[ArraySize];

        #endregion

        #region Constructors and Destructors

        public SourceSampleArrayBuilder(ISampleArrayFactory sampleArrayFactory)
        {
            this.sampleArrayFactory = sampleArrayFactory;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Builds one collection per source in input order; two sources with the same
        /// ParameterIdentifier give two entries, since the result is a list.
        /// </summary>
        public List<KeyValuePair<string, ISampleCollection>> GetSourceSampleArrays(IEnumerable<ParameterDataAccessBase> sourcePdas,
                                                                                   long startTime,
                                                                                   long endTime,
                                                                                   StepDirection stepDirection,
                                                                                   bool limitByTimeRange,
                                                                                   RequestType requestType,
                                                                                   int requestedNumberOfSamples)
        {
            var retSampleArrays = new List<KeyValuePair<string, ISampleCollection>>();

            foreach (var pda in sourcePdas)
            {
                var pdaSampleArray = this.CreateSampleArray(startTime, endTime, stepDirection, limitByTimeRange, requestType, requestedNumberOfSamples, pda);
                retSampleArrays.Add(new KeyValuePair<string, ISampleCollection>(pda.ParameterIdentifier, pdaSampleArray));
            }

            return retSampleArrays;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forward accepts only timestamps above the last added one, backward only those below it,
        /// so repeated or out-of-order timestamps are dropped.
        /// </summary>
        private bool CanAddSample(long sampleTimestamp, long lastTimeStampAdded, StepDirection stepDirection)
        {
            return stepDirection == StepDirection.Forward ? sampleTimestamp > lastTimeStampAdded : sampleTimestamp < lastTimeStampAdded;
        }

        private ISampleCollection CreateSampleArray(long startTime, long endTime, StepDirection stepDirection, bool limitByTimeRange, RequestType requestType, int requestedNumberOfSamples, ParameterDataAccessBase pda)
        {
            var sampleArray = this.sampleArrayFactory.CreateSampleArrayPooled(false);

            // Setting this to true ends the do-while loop after the current batch.
            var shouldContinue = false;
            var sampleAdded = 0;
            // Forward needs a first timestamp above 0, so a sample at 0 or below is never added;
            // backward accepts anything below long.MaxValue.
            var lastTimeStampAdded = stepDirection == StepDirection.Forward ? 0L : long.MaxValue;

            var maxSampleCount = ArraySize;

            if (requestedNumberOfSamples > 0)
            {
                // A zero or negative request reads full batches; e.g. 12000 reads at most 5000 per
                // batch, while 300 reads at most 300.
                maxSampleCount = Math.Min(requestedNumberOfSamples, ArraySize);
            }

            do
            {
                ParameterValues pdaSamples;
                if (stepDirection == StepDirection.Forward)
                {
                    if (limitByTimeRange)
                    {
                        // This read returns its own arrays, copied into the buffers up to 5000
                        // entries each; this branch never stops the loop itself.
                        pdaSamples = pda.GetSamplesBetween(startTime, endTime, maxSampleCount);

                        Array.Copy(pdaSamples.Data, this.pdaData, Math.Min(pdaSamples.Data.Length, this.pdaData.Length));
                        Array.Copy(pdaSamples.DataStatus, this.pdaStatus, Math.Min(pdaSamples.DataStatus.Length, this.pdaStatus.Length));
                        Array.Copy(pdaSamples.Timestamp, this.pdaTimestamps, Math.Min(pdaSamples.Timestamp.Length, this.pdaTimestamps.Length));
                    }
                    else
                    {
                        // Fills the buffers directly through the template; a positive request
                        // reads one batch only.
                        pdaSamples = pda.GetSamples(maxSampleCount, startTime, stepDirection, new ParameterValuesTemplate { Data = this.pdaData, DataStatus = this.pdaStatus, Timestamp = this.pdaTimestamps });

                        if (requestedNumberOfSamples > 0)
                            shouldContinue = true;
                    }
                }
                else
                {
                    // Backward reads start from endTime, not startTime. The read is not repeated,
                    // as a second read from the same endTime would return the same samples.
                    pdaSamples = pda.GetSamples(maxSampleCount, endTime, stepDirection, new ParameterValuesTemplate { Data = this.pdaData, DataStatus = this.pdaStatus, Timestamp = this.pdaTimestamps });

                    shouldContinue = true;
                }

                if (pdaSamples.SampleCount > 0)
                {
                    // The next forward read resumes after this batch. Example: endTime 100 and a
                    // batch ending at 40 give startTime 41, so the loop goes on; ending at 99
                    // gives 100 and stops it.
                    startTime = this.pdaTimestamps[pdaSamples.SampleCount - 1] + 1;
                    if (startTime >= endTime)
                    {
                        shouldContinue = true;
                    }

                    for (var i = 0; i < pdaSamples.SampleCount; ++i)
                    {
                        // A FixedNumber request of 0 is met at once, so no sample is added.
                        if (requestType == RequestType.FixedNumber && sampleAdded >= requestedNumberOfSamples)
                        {
                            shouldContinue = true;
                            break;
                        }

                        if (this.CanAddSample(this.pdaTimestamps[i], lastTimeStampAdded, stepDirection))
                        {
                            sampleArray.Add(new Sample(this.pdaTimestamps[i], this.pdaData[i], this.pdaStatus[i]));
                            lastTimeStampAdded = this.pdaTimestamps[i];
                            sampleAdded++;
                        }
                    }

                    // Leaves the outer loop too, so a met FixedNumber request needs no further
                    // read.
                    if (requestType == RequestType.FixedNumber && sampleAdded >= requestedNumberOfSamples)
                        break;
                }
                else
                {
                    // An empty batch ends reads for this source, keeping what was collected.
                    break;
                }
            }
            while (!shouldContinue);

            return sampleArray;
        }

        #endregion
    }
}
