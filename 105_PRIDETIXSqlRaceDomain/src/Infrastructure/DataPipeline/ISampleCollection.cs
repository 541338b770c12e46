/*
 * An indexed collection of Sample values with time-range lookups, peek and previous access, export
 * to arrays, and Release.
 */
using SELNEVO.Core;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

public interface ISampleCollection
{
    #region Methods

    Sample this[int i] { get; }

    void Add(Sample data);

    void Add(double data, long timestamp, DataStatusType dataStatus);

    /// <summary>
    /// A long, whereas the indexer takes an int index.
    /// </summary>
    long Count { get; }

    Sample PeekSampleAtOrBefore(long timestamp);

    void GetSamplesInTimeRange(long startTimestamp, long endTimestamp, Action<Sample> addSample);

    Sample PeekNextSample();

    Sample PreviousSample();

    IEnumerable<Sample> SamplesInTimeRange(long startTimestamp, long endTimestamp);

    /// <summary>
    /// Fills caller-supplied data, time and status arrays, the same three column types that
    /// ISamplesDataResult exposes.
    /// </summary>
    void ToArrays(double[] data, long[] time, DataStatusType[] status);

    long LastTimestamp { get; }

    void UpdateSampleStatus(int index, DataStatusType newStatus);

    void Release();

    #endregion
}
