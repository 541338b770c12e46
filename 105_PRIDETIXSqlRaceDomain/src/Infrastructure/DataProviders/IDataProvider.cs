/*
 * A disposable channel store that the periodic, row, scalar, sub-sampled and synchro providers
 * extend. It adds channels and returns data segments, time ranges, extended ranges and cache
 * channels by id. It also holds a coverage cursor and raises add errors as events.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

internal interface IDataProvider : IDisposable
{
    event EventHandler<AddChannelDataErrorEventArgs> OnAddChannelDataError;

    IList<PRIDETIX.SqlRace.Domain.Infrastructure.Merge.DataSegmentBase> GetDataSegments(uint channelId, long startTimeStamp, long endTimeStamp);
    TimeRange? GetTimeRange(uint channelId);
    void AddChannel(IChannel channel);
    void Flush();

    PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces.ICacheChannel GetChannel(uint channelId);
    TimeRange GetExtendedRange(uint channelId, long startTimestamp, long endTimestamp);
    void SetCoverageCursor(long cursorValue);
    bool ContainsChannel(uint channelId);
}
