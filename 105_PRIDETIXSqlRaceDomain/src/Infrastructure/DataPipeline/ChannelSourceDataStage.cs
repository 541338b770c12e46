using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// First stage of a pipeline: reads the samples of the request's channels in its time range,
    /// in its step direction, into the request's source samples. Data requests widen the range so
    /// that the samples just outside it are read too (values between samples need them).
    /// </summary>
    internal sealed class ChannelSourceDataStage : IDataProcessor
    {
        private readonly IChannelDataReader channelDataReader;
        private readonly bool extendRange;

        public ChannelSourceDataStage(IChannelDataReader channelDataReader, bool extendRange)
        {
            this.channelDataReader = channelDataReader;
            this.extendRange = extendRange;
        }

        public IParameterData ProcessData(IParameterData data)
        {
            var requestTimeRange = channelDataReader.GetRequestTimerange(data);
            var startTime = Math.Min(requestTimeRange.StartTime, requestTimeRange.EndTime);
            var endTime = Math.Max(requestTimeRange.StartTime, requestTimeRange.EndTime);

            foreach (var channel in data.Channels)
            {
                var channelStart = startTime;
                var channelEnd = endTime;
                if (extendRange)
                {
                    var extendedRange = channelDataReader.GetExtendedRange(channel.SessionContext, channel.Id, channel.DataSource, startTime, endTime);
                    channelStart = extendedRange.StartTime;
                    channelEnd = extendedRange.EndTime;
                    data.StartTimestamp = Math.Min(data.StartTimestamp, channelStart);
                    data.EndTimestamp = Math.Max(data.EndTimestamp, channelEnd);
                }

                IEnumerable<Merge.DataSegmentBase> segments = channelDataReader.GetDataForChannel(channel.SessionContext, channel.Id, channel.DataSource, channelStart, channelEnd);
                if (data.StepDirection == StepDirection.Reverse)
                {
                    segments = segments.Reverse();
                }

                foreach (var segment in segments)
                {
                    if (data.SampleRequestSatisfied())
                    {
                        break;
                    }

                    if (segment.ContainsData)
                    {
                        segment.AddSamples(data, data.StepDirection);
                    }
                }
            }

            if (data.Channels.Count > 1)
            {
                OrderSamples(data);
            }

            if (data.SourceSamples.Count > 0)
            {
                var first = data.SourceSamples[0].Timestamp;
                var last = data.SourceSamples[(int)data.SourceSamples.Count - 1].Timestamp;
                data.TimeRangeOfData = new TimeRange(Math.Min(first, last), Math.Max(first, last));
            }

            return data;
        }

        /// <summary>
        /// The stage holds no resources of its own; the channel data reader belongs to the session.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Samples of several channels are put in time order (in the step direction), keeping the
        /// requested number of samples at most.
        /// </summary>
        private static void OrderSamples(IParameterData data)
        {
            var samples = new List<Sample>((int)data.SourceSamples.Count);
            for (var i = 0; i < data.SourceSamples.Count; i++)
            {
                samples.Add(data.SourceSamples[i]);
            }

            IEnumerable<Sample> ordered = data.StepDirection == StepDirection.Reverse
                ? samples.OrderByDescending(sample => sample.Timestamp)
                : samples.OrderBy(sample => sample.Timestamp);
            if (data.FixedNumberOfSamples && data.RequestType == PRIDETIX.SqlRace.Enumerators.RequestType.Samples)
            {
                ordered = ordered.Take(data.RequestedNumberOfSamples);
            }

            var orderedSamples = ordered.ToList();
            data.ClearSourceSamples();
            foreach (var sample in orderedSamples)
            {
                data.AddSample(sample);
            }
        }
    }
}
