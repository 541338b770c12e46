using System;
using PRIDETIX.SqlRace.Domain.FileSession;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Source stage of a parameter whose data stays in a session file: reads the parameter's
    /// samples straight from the file's session loader into the request's source samples. Sample
    /// requests for a count read that many samples on from the start (backwards when stepping in
    /// reverse); other requests read the samples of the time range.
    /// </summary>
    internal sealed class ImmediateDataProcessor : IDataProcessor
    {
        private readonly string parameterIdentifier;
        private ISessionLoader sessionLoader;

        public ImmediateDataProcessor(ISessionLoader sessionLoader, string parameterIdentifier)
        {
            this.sessionLoader = sessionLoader;
            this.parameterIdentifier = parameterIdentifier;
        }

        public IParameterData ProcessData(IParameterData data)
        {
            ISamplesDataResult samples;
            if (data.RequestType.IsSamplesRequest() && !data.LimitByTimeRange && data.RequestedNumberOfSamples > 0)
            {
                samples = data.StepDirection == StepDirection.Reverse
                    ? sessionLoader.GetPrevSamples(parameterIdentifier, data.StartTimestamp, data.RequestedNumberOfSamples)
                    : sessionLoader.GetNextSamples(parameterIdentifier, data.StartTimestamp, data.RequestedNumberOfSamples);
            }
            else
            {
                samples = sessionLoader.GetSamplesForParameter(parameterIdentifier,
                    Math.Min(data.StartTimestamp, data.EndTimestamp), Math.Max(data.StartTimestamp, data.EndTimestamp));
            }

            for (var i = 0; i < samples.SampleCount && !data.SampleRequestSatisfied(); i++)
            {
                data.AddSample(samples.Data[i], samples.Timestamps[i], samples.Status[i]);
            }

            if (samples.SampleCount > 0)
            {
                var first = samples.Timestamps[0];
                var last = samples.Timestamps[samples.SampleCount - 1];
                data.TimeRangeOfData = new TimeRange(Math.Min(first, last), Math.Max(first, last));
            }

            return data;
        }

        /// <summary>
        /// The loader stays with the loader store, which caches it for its file; the processor only
        /// lets go of it.
        /// </summary>
        public void Dispose()
        {
            sessionLoader = null;
        }
    }
}
