/*
 * Event data for a failure to add data to one channel: the session key, channel id, data source
 * type and message.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Enumerators;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    public class AddChannelDataErrorEventArgs : EventArgs
    {
        public SessionKey SessionKey { get; set; }

        public uint ChannelId { get; set; }

        public ChannelDataSourceType ChannelDataSource { get; set; }

        public string Message { get; set; }
    }
}
