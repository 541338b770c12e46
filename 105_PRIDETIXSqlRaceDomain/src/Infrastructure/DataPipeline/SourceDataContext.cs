using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// Source facts of a parameter stored in channels: each query asks the selector which channels
    /// serve the request and combines theirs. Intervals are in nanoseconds, frequencies in Hz.
    /// </summary>
    internal class SourceDataContext : ISourceDataContext
    {
        private const double NanosecondsPerSecond = 1000000000.0;

        private readonly IChannelDataReader channelDataReader;
        private readonly IChannelSelector channelSelector;
        private readonly IDataProcessorPipelineBuilder pipelineBuilder;
        private bool disposed;

        public SourceDataContext(IChannelDataReader channelDataReader, IChannelSelector channelSelector, IDataProcessorPipelineBuilder pipelineBuilder)
        {
            this.channelDataReader = channelDataReader;
            this.channelSelector = channelSelector;
            this.pipelineBuilder = pipelineBuilder;

            // All pipelines are built once here and disposed together in Dispose.
            DataPipelines = pipelineBuilder.BuildForData();
            DataMinMaxPipelines = pipelineBuilder.BuildAllForMinMaxData();
            DataMinMaxMeanPipelines = pipelineBuilder.BuildAllForMinMaxMeanData();
            SamplePipeline = pipelineBuilder.BuildForSamples();
            SampleReversedPipeline = pipelineBuilder.BuildForReversedSamples();
            StatisticsPipeline = pipelineBuilder.BuildForStatistics();
        }

        public IDictionary<bool, IDataProcessorPipeline> DataMinMaxMeanPipelines { get; }

        public IDictionary<bool, IDataProcessorPipeline> DataMinMaxPipelines { get; }

        public IDictionary<bool, IDataProcessorPipeline> DataPipelines { get; }

        public IDataProcessorPipeline SamplePipeline { get; }

        public IDataProcessorPipeline SampleReversedPipeline { get; }

        public IDataProcessorPipeline StatisticsPipeline { get; }

        /// <summary>
        /// The least advanced channel bounds the data that is complete.
        /// </summary>
        public long GetCoverageCursor(long sampleTime, bool useSubSampledChannels)
        {
            var channels = GetChannelListForCurrentRequest(sampleTime, useSubSampledChannels);
            // With no channels, this gives 0.
            return channels.Count == 0 ? 0 : channels.Min(x => x.CoverageCursor);
        }

        public int GetDataChangedCounter(long sampleTime, bool useSubSampledChannels)
        {
            // The counters of all selected channels are summed, so a change in any channel changes
            // the result.
            return GetChannelListForCurrentRequest(sampleTime, useSubSampledChannels).Sum(x => x.GetDataChangedCounter());
        }

        public List<ICacheChannel> GetChannelListForCurrentRequest(long sampleTime, bool useSubSampledChannels)
        {
            return channelSelector.GetChannelsForRequest(sampleTime, useSubSampledChannels);
        }

        /// <summary>
        /// The earliest channel start to the latest channel end; null when no channel has data.
        /// </summary>
        public TimeRange? GetTimeRange(long sampleTime, bool useSubSampledChannels)
        {
            // Channels without a time range are ignored. The result spans from the earliest start
            // to the latest end, including any gaps between channels.
            var ranges = GetChannelListForCurrentRequest(sampleTime, useSubSampledChannels)
                .Select(x => channelDataReader.GetChannelTimeRange(x.SessionContext, x.Id, x.DataSource))
                .Where(x => x.HasValue)
                .Select(x => x.Value)
                .ToList();
            if (ranges.Count == 0)
            {
                return null;
            }

            return new TimeRange(ranges.Min(x => x.StartTime), ranges.Max(x => x.EndTime));
        }

        public long GetSampleCount(long sampleTime, bool useSubSampledChannels)
        {
            return GetChannelListForCurrentRequest(sampleTime, useSubSampledChannels).Sum(x => x.GetSampleCount());
        }

        /// <summary>
        /// The fastest channel sets the interval the parameter is read at.
        /// </summary>
        public long GetPdaInterval(long sampleTime, bool useSubSampledChannels)
        {
            return DetermineMinimumSampleInterval(sampleTime, useSubSampledChannels);
        }

        public long DetermineMinimumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            var channels = GetChannelListForCurrentRequest(sampleTime, useSubSampledChannels);
            // Unlike the frequency methods, this keeps non-periodic intervals. With no channels,
            // it gives 0.
            return channels.Count == 0 ? 0 : channels.Min(x => x.Interval);
        }

        public long DetermineMaximumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            var channels = GetChannelListForCurrentRequest(sampleTime, useSubSampledChannels);
            return channels.Count == 0 ? 0 : channels.Max(x => x.Interval);
        }

        /// <summary>
        /// Only periodic channels (a positive interval) have a frequency; null when there is none.
        /// </summary>
        public double? DetermineMaximumFrequency(bool useSubSampledChannels)
        {
            var intervals = GetPeriodicIntervals(0, useSubSampledChannels);
            // Frequency is 1e9 divided by the interval in nanoseconds; for example, 1,000,000 ns
            // gives 1000 Hz. The smallest interval gives the highest frequency.
            return intervals.Count == 0 ? null : NanosecondsPerSecond / intervals.Min();
        }

        public double? DetermineMinimumFrequency(bool useSubSampledChannels)
        {
            var intervals = GetPeriodicIntervals(long.MaxValue, useSubSampledChannels);
            return intervals.Count == 0 ? null : NanosecondsPerSecond / intervals.Max();
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (disposed)
            {
                return;
            }

            disposed = true;
            foreach (var pipeline in DataPipelines.Values.Concat(DataMinMaxPipelines.Values).Concat(DataMinMaxMeanPipelines.Values))
            {
                pipeline.Dispose();
            }

            SamplePipeline.Dispose();
            SampleReversedPipeline.Dispose();
            StatisticsPipeline.Dispose();
            // The builder is disposed after the pipelines it built.
            pipelineBuilder.Dispose();
        }

        /// <summary>
        /// The selector serves the fastest channel for a request interval of 0 and the slowest for
        /// the largest interval.
        /// </summary>
        private List<long> GetPeriodicIntervals(long requestedInterval, bool useSubSampledChannels)
        {
            // Only positive intervals are kept, which leaves out non-periodic channels.
            return GetChannelListForCurrentRequest(requestedInterval, useSubSampledChannels).Select(x => x.Interval).Where(x => x > 0).ToList();
        }
    }
}
