/*
 * Declares a cache channel for synchro data that adds data bursts, returns data segments between
 * two timestamps, and gives back a time range widened from two timestamps.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Merge;
using PRIDETIX.SqlRace.Domain.Infrastructure.Synchro;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ISynchroChannel : ICacheChannel, IChannelMetaData
    {
        long AddData(SynchroDataBurst synchroDataBurst);

        IList<DataSegmentBase> GetDataSegments(long startTimeStamp, long endTimeStamp);

        TimeRange ExtendRangeToEncompassingTimestamps(long startTimestamp, long endTimestamp);
    }
}
