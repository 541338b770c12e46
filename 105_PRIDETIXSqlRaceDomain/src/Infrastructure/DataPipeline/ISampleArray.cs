/*
 * Contract for a sequence of samples that can be read by index, appended to, read over a timestamp
 * range as an enumerable or through a per-sample callback, stepped with PeekNextSample and
 * PreviousSample, and copied out into parallel arrays passed by ref so the implementation can
 * replace them. The alias makes DataStatusType here the SELNEVO.Core type.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Enumerators;
using DataStatusType = SELNEVO.Core.DataStatusType;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    internal interface ISampleArray
    {
        int Count { get; }
        Sample this[int i] { get; }

        void Add(Sample data);
        IEnumerable<Sample> SamplesInTimeRange(long startTimestamp, long endTimestamp);
        void GetSamplesInTimeRange(long startTimestamp, long endTimestamp, Action<Sample> addSample);
        Sample PeekNextSample();
        Sample PreviousSample();
        void ToArrays(ref double[] data, ref long[] time, ref DataStatusType[] status);
    }
}
