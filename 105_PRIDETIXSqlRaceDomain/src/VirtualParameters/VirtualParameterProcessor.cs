/*
 * Computes the samples of a virtual parameter by reading the samples of its source parameters and
 * running a compiled function over them. ProcessData sets the time range for navigation requests,
 * moves every source to the start position, gathers the source sample arrays, and passes them to
 * an output-samples provider chosen by calculation mode. It then copies a trimmed number of
 * results into the request. The source arrays are released after the function has consumed them,
 * and the output collection after its samples are copied. Dispose disposes the sources and the
 * function's inputs and drops the session and function references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELRONIX.DataPlatforms.Functions.Services.Virtuals;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    internal sealed class VirtualParameterProcessor : IDataProcessor, IDisposable
    {
        private readonly string identifier;
        private readonly string functionCode;
        private readonly SourceSampleArrayBuilder sourceSampleArrayBuilder;
        private readonly IEnumerable<ParameterDataAccessBase> sourcePdas;
        private readonly ISampleArrayFactory sampleArrayFactory;
        /// <summary>
        /// Not readonly because Dispose sets them to null; the session supplies the fallback bounds
        /// in GetTimeRange.
        /// </summary>
        private Session session;
        private IVirtualTemplate function;
        private bool disposed;

        public VirtualParameterProcessor(string identifier, string functionCode, Session session,
            IVirtualTemplate function, IEnumerable<ParameterDataAccessBase> sourcePdaIdentifiers,
            ISampleArrayFactory sampleArrayFactory)
        {
            this.identifier = identifier;
            this.functionCode = functionCode;
            this.session = session;
            this.function = function;
            this.sampleArrayFactory = sampleArrayFactory;
            sourcePdas = sourcePdaIdentifiers;
            sourceSampleArrayBuilder = new SourceSampleArrayBuilder(sampleArrayFactory);
        }

        public IParameterData ProcessData(IParameterData data)
        {
            // Navigation requests (future, previous, absolute) get a time range spanning all
            // sources, with the session's bounds as fallback.
            if (data.RequestType == RequestType.GetFuture || data.RequestType == RequestType.GetPrevious ||
                data.RequestType == RequestType.GetAbsolute)
            {
                data.TimeRangeOfData = GetTimeRange();
            }

            // Every source is moved to the same start position, so all sources read from one
            // point.
            if (data.StartPosition.HasValue)
            {
                foreach (var pda in sourcePdas)
                {
                    pda.GoTo(data.StartPosition.LongValue);
                }
            }

            // GetPrevious forces limiting by time range even when the request's LimitByTimeRange
            // is false.
            var samplesOfMultipleSourceParameters = sourceSampleArrayBuilder.GetSourceSampleArrays(sourcePdas,
                data.StartTimestamp, data.EndTimestamp,
                data.StepDirection,
                data.RequestType == RequestType.GetPrevious || data.LimitByTimeRange, data.RequestType,
                data.RequestedNumberOfSamples);

            var functionSamples = GetOutputSamples(samplesOfMultipleSourceParameters, data.ConversionFunction,
                data.LimitByTimeRange,
                data.RequestType, data.RequestedNumberOfSamples, data.RequestedInterval, data.ParameterOffset,
                data.BitMasker, data.CalculationMode);

            // Source arrays are released as soon as the output exists; the output itself is
            // released only after its samples are copied below.
            samplesOfMultipleSourceParameters.ForEach(x => { x.Value.Release(); });

            // The output may hold more samples than are copied; the count is capped by the
            // request-type rules in GetFunctionSampleCount.
            var functionSamplesCount = GetFunctionSampleCount(data, functionSamples.Count);

            for (var i = 0; i < functionSamplesCount; i++)
            {
                data.SourceSamples.Add(functionSamples[i]);
            }

            functionSamples.Release();

            return data;
        }

        internal ISampleCollection GetOutputSamples(
            List<KeyValuePair<string, ISampleCollection>> samplesOfMultipleSourceParameters,
            ConversionBase converter, bool isLimitedByTimeRange, RequestType requestType, int requestedNumberOfSamples,
            long requestedInterval, double parameterOffset, BitMasker bitMasker,
            CalculationMode calculationMode = CalculationMode.ForEachSamplePoint)
        {
            // A new provider is built on each call; requestedInterval is only passed on in
            // fixed-frequency mode.
            var outputSamplesProvider = GetOutputSamplesProvider(calculationMode, function, sampleArrayFactory,
                identifier, functionCode,
                requestedInterval);

            return outputSamplesProvider.GetOutputSamples(samplesOfMultipleSourceParameters, converter,
                isLimitedByTimeRange,
                requestType, requestedNumberOfSamples, parameterOffset, bitMasker);
        }

        private static IOutputSamplesProvider GetOutputSamplesProvider(CalculationMode calculationMode,
            IVirtualTemplate compiledFunction,
            ISampleArrayFactory sampleArrayFactory, string parameterIdentifier, string functionSourceCode,
            long? requestedInterval)
        {
            // A calculation mode other than the three cases below leaves this null.
            IOutputSamplesProvider outputSamplesProvider = null;

            switch (calculationMode)
            {
                case CalculationMode.ForEachSamplePoint:
                    outputSamplesProvider = new VirtualParameterOutputSamplesProviderForEachSamplePoint(
                        compiledFunction, sampleArrayFactory, parameterIdentifier, functionSourceCode);
                    break;
                case CalculationMode.FixedFrequency:
                    outputSamplesProvider = new VirtualParameterOutputSamplesProviderForFixedFrequency(compiledFunction,
                        sampleArrayFactory, parameterIdentifier, functionSourceCode,
                        requestedInterval ?? 10);
                    break;
                case CalculationMode.HighestSampleRate:
                    outputSamplesProvider = new VirtualParameterOutputSamplesProviderForHighestSampleRate(
                        compiledFunction, sampleArrayFactory, parameterIdentifier, functionSourceCode);
                    break;
            }

            return outputSamplesProvider;
        }

        /// <summary>
        /// Returns the union of the sources' time ranges: earliest start and latest end, skipping
        /// sources that report no range. E.g. [100,500] and [50,300] give [50,500]. If no source
        /// has a range, the session's start and end are used.
        /// </summary>
        internal TimeRange? GetTimeRange()
        {
            long? minStart = null;
            long? maxEnd = null;

            foreach (var pda in sourcePdas)
            {
                var timeRange = pda.GetTimeRange();

                if (timeRange == null)
                {
                    continue;
                }

                var timeRangeStart = timeRange.Value.StartTime;
                var timeRangeEnd = timeRange.Value.EndTime;

                if (minStart == null || timeRangeStart < minStart)
                {
                    minStart = timeRangeStart;
                }

                if (maxEnd == null || timeRangeEnd > maxEnd)
                {
                    maxEnd = timeRangeEnd;
                }
            }

            return new TimeRange(minStart ?? session.StartTime, maxEnd ?? session.EndTime);
        }

        /// <summary>
        /// Decides how many computed samples go back. GetAbsolute takes min(requested, computed);
        /// GetFuture and GetPrevious take all; other requests take all when 0 were requested and
        /// some exist, else min(requested, computed). E.g. 0 requested with 40 computed gives 40,
        /// while 25 requested gives 25. Convert.ToInt32 throws OverflowException above
        /// int.MaxValue.
        /// </summary>
        internal int GetFunctionSampleCount(IParameterData data, long functionSamplesCount)
        {
            if (data.RequestType == RequestType.GetAbsolute)
            {
                return Convert.ToInt32(Math.Min(data.RequestedNumberOfSamples,
                    functionSamplesCount));
            }

            if (data.RequestType == RequestType.GetFuture || data.RequestType == RequestType.GetPrevious)
            {
                return (int) functionSamplesCount;
            }

            // With 0 requested and 0 computed, this falls through and the minimum gives 0.
            if (data.RequestedNumberOfSamples == 0 && functionSamplesCount > 0)
            {
                return (int) functionSamplesCount;
            }

            return Convert.ToInt32(Math.Min(data.RequestedNumberOfSamples,
                functionSamplesCount));
        }

        /// <summary>
        /// Writes one debug line per evaluation, with the input values joined by commas.
        /// </summary>
        internal void LogData(string paramIdentifier, long timestamp, double functionValue, double[] functionSamples)
        {
            Log.Debug(
                "GetOutputSamples Executed VP:[{0}], Timestamp:[{1}], Output Value:[{2}], Input Values[{3}]",
                paramIdentifier, timestamp, functionValue,
                string.Join(", ", functionSamples.Select(Convert.ToString).ToArray()));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// disposed is set before teardown begins, so any later call returns immediately.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed || !disposing)
            {
                return;
            }

            disposed = true;

            if (sourcePdas != null)
            {
                // Each source data access that ProcessData read from is disposed.
                foreach (var pda in sourcePdas)
                {
                    pda.SafeDispose();
                }
            }

            session = null;

            // The function's inputs are disposed one by one and the list is cleared before the
            // function reference is dropped.
            if (function != null)
            {
                if (function.Inputs != null)
                {
                    foreach (var input in function.Inputs)
                    {
                        input.SafeDispose();
                    }

                    function.Inputs.Clear();
                }

                function = null;
            }
        }
    }
}
