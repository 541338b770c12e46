/*
 * A disposable context that gives processing pipelines and per-request metadata for source data.
 * Every query method takes the useSubSampledChannels flag. All of them except the two frequency
 * methods also take a sample time, so answers can vary by time and by which channel set the flag
 * selects.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface ISourceDataContext : IDisposable
{
    /// <summary>
    /// The three pipeline dictionaries are keyed by bool, so each can hold at most two pipelines,
    /// one per key value.
    /// </summary>
    IDictionary<bool, IDataProcessorPipeline> DataMinMaxMeanPipelines { get; }

    IDictionary<bool, IDataProcessorPipeline> DataMinMaxPipelines { get; }

    IDictionary<bool, IDataProcessorPipeline> DataPipelines { get; }

    IDataProcessorPipeline SamplePipeline { get; }

    IDataProcessorPipeline SampleReversedPipeline { get; }

    IDataProcessorPipeline StatisticsPipeline { get; }

    long GetCoverageCursor(long sampleTime, bool useSubSampledChannels);

    int GetDataChangedCounter(long sampleTime, bool useSubSampledChannels);

    List<ICacheChannel> GetChannelListForCurrentRequest(long sampleTime, bool useSubSampledChannels);

    TimeRange? GetTimeRange(long sampleTime, bool useSubSampledChannels);

    long GetSampleCount(long sampleTime, bool useSubSampledChannels);

    long GetPdaInterval(long sampleTime, bool useSubSampledChannels);

    long DetermineMinimumSampleInterval(long sampleTime, bool useSubSampledChannels);

    long DetermineMaximumSampleInterval(long sampleTime, bool useSubSampledChannels);

    /// <summary>
    /// Frequencies are nullable doubles, unlike the long-valued interval methods, and take no
    /// sample time.
    /// </summary>
    double? DetermineMaximumFrequency(bool useSubSampledChannels);

    double? DetermineMinimumFrequency(bool useSubSampledChannels);
}
