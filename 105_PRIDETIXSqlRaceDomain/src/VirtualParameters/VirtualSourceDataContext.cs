using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Source facts of a virtual parameter, taken from the parameters its formula reads: it has no
    /// channels of its own, covers the span of all sources and changes when any source changes.
    /// </summary>
    internal sealed class VirtualSourceDataContext : ISourceDataContext
    {
        private readonly string identifier;
        private readonly string functionText;
        private readonly Session session;
        private readonly IVirtualTemplate compiledFunction;
        private readonly IReadOnlyList<ParameterDataAccessBase> sourcePdas;
        private readonly IDataProcessorPipelineBuilder pipelineBuilder;
        private bool disposed;

        public VirtualSourceDataContext(string identifier, string functionText, Session session, IVirtualTemplate compiledFunction,
            IEnumerable<ParameterDataAccessBase> sourcePdas, IDataProcessorPipelineBuilder pipelineBuilder)
        {
            this.identifier = identifier;
            this.functionText = functionText;
            this.session = session;
            this.compiledFunction = compiledFunction;
            // Copied once, so Count and the repeated Min, Max and Sum calls all see the same
            // sources.
            this.sourcePdas = sourcePdas.ToList();
            this.pipelineBuilder = pipelineBuilder;

            // Every pipeline is built here, up front. Dispose releases each of them.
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
        /// The least advanced source bounds what the function can be computed for.
        /// </summary>
        public long GetCoverageCursor(long sampleTime, bool useSubSampledChannels)
        {
            // With no sources, the session's cursor is used. Otherwise the source furthest behind
            // sets the limit.
            return sourcePdas.Count == 0 ? session.CoverageCursor : sourcePdas.Min(x => x.CoverageCursor);
        }

        public int GetDataChangedCounter(long sampleTime, bool useSubSampledChannels)
        {
            // The sum moves whenever any source's counter moves. For example, 3 and 5 give 8, and
            // a bump in either gives 9.
            return sourcePdas.Sum(x => x.DataChangedCounter);
        }

        public List<ICacheChannel> GetChannelListForCurrentRequest(long sampleTime, bool useSubSampledChannels)
        {
            // A new empty list on every call, since there are no channels of its own.
            return new List<ICacheChannel>();
        }

        /// <summary>
        /// The earliest source start to the latest source end; null when no source has data.
        /// </summary>
        public TimeRange? GetTimeRange(long sampleTime, bool useSubSampledChannels)
        {
            // Sources with no range are ignored. If none has one, there is no range.
            var ranges = sourcePdas.Select(x => x.GetTimeRange()).Where(x => x.HasValue).Select(x => x.Value).ToList();
            if (ranges.Count == 0)
            {
                return null;
            }

            return new TimeRange(ranges.Min(x => x.StartTime), ranges.Max(x => x.EndTime));
        }

        /// <summary>
        /// The function gives at most one sample per source sample time, so the densest source is
        /// the count for the sample point modes.
        /// </summary>
        public long GetSampleCount(long sampleTime, bool useSubSampledChannels)
        {
            var timeRange = GetTimeRange(sampleTime, useSubSampledChannels);
            if (timeRange == null)
            {
                return 0;
            }

            // Reached only when some source has a range, so the source list is never empty here.
            return sourcePdas.Max(x => x.GetSamplesCount(timeRange.Value.StartTime, timeRange.Value.EndTime));
        }

        public long GetPdaInterval(long sampleTime, bool useSubSampledChannels)
        {
            // The interval reported for this parameter is the finest source interval.
            return DetermineMinimumSampleInterval(sampleTime, useSubSampledChannels);
        }

        public long DetermineMinimumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            // With no sources, intervals are zero and frequencies are null.
            return sourcePdas.Count == 0 ? 0 : sourcePdas.Min(x => x.GetMinimumSampleInterval(sampleTime, useSubSampledChannels));
        }

        public long DetermineMaximumSampleInterval(long sampleTime, bool useSubSampledChannels)
        {
            return sourcePdas.Count == 0 ? 0 : sourcePdas.Max(x => x.GetMaximumSampleInterval(sampleTime, useSubSampledChannels));
        }

        public double? DetermineMaximumFrequency(bool useSubSampledChannels)
        {
            return sourcePdas.Count == 0 ? null : sourcePdas.Max(x => x.GetMaximumFrequency());
        }

        public double? DetermineMinimumFrequency(bool useSubSampledChannels)
        {
            return sourcePdas.Count == 0 ? null : sourcePdas.Min(x => x.GetMinimumFrequency());
        }

        public override string ToString()
        {
            return $"{identifier} = {functionText}";
        }

        /// <summary>
        /// The pipelines own the processors, which dispose the source readers and the function's
        /// inputs.
        /// </summary>
        public void Dispose()
        {
            // A second Dispose does nothing.
            if (disposed)
            {
                return;
            }

            // The flag is set before disposing, so a re-entrant call returns at once.
            disposed = true;
            // Both the true and false entries of each bool-keyed dictionary are disposed.
            foreach (var pipeline in DataPipelines.Values.Concat(DataMinMaxPipelines.Values).Concat(DataMinMaxMeanPipelines.Values))
            {
                pipeline.Dispose();
            }

            SamplePipeline.Dispose();
            SampleReversedPipeline.Dispose();
            StatisticsPipeline.Dispose();
            // The builder is disposed only after every pipeline it built.
            pipelineBuilder.Dispose();
            // Inputs may be null. Clearing them drops the function's references to source data.
            compiledFunction.Inputs?.Clear();
        }
    }
}
