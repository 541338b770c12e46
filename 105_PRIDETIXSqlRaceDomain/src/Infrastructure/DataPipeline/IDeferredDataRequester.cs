/*
 * A disposable requester that takes demanded time ranges, a sample count, a time-range limit flag
 * and a RequestType.
 */
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

internal interface IDeferredDataRequester : IDisposable
{
    void Request(IEnumerable<MutableTimeRange> demandedTimeRanges, int requestedNumberOfSamples, bool limitByTimeRange, RequestType requestType);
}
