/*
 * Declares reading and writing per-session channel time ranges, keyed by uint channel id with a
 * long paired with each TimeRange.
 */
using System.Collections.Generic;
using System.Data.Common;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;

namespace PRIDETIX.SqlRace.Domain.Repositories.ChannelData
{
    internal interface IChannelMetaDataDal
    {
        Dictionary<uint, KeyValuePair<long, TimeRange>> ReadChannelTimeRanges(int sessionId);
        void WriteChannelTimeRanges(int sessionId, Dictionary<uint, KeyValuePair<long, TimeRange>> channelTimeRanges);
    }
}
