/*
 * Forwards parameter-mapping queries for a session to a remote server. GetMappedValues and
 * GetMappedTimestamps each build a MappedValuesRequestMessage from the base class's SessionContext
 * (session key and connection string) and the mapper name. They send it through the base class's
 * request/response call and read the matching array out of the reply. Every other read operation
 * throws NotSupportedException, and AddChannel, SetCoverageCursor and Dispose do no work on the
 * remote side.
 */
namespace PRIDETIX.SqlRace.Domain.Remoting
{
    using System;
    using System.Collections.Generic;
    using Domain.Infrastructure.DataProviders;
    using Domain.Infrastructure.Interfaces;
    using Domain.Infrastructure.Mappers;
    using Domain.Infrastructure.Merge;
    using Domain.Infrastructure.Performance;
    using Domain.Remoting.Messages;
    using Domain.Serialization;
    using Enumerators;
    using ChannelDataSourceType = PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType;
    using IChannel = PRIDETIX.SqlRace.Domain.IChannel;

    /// <summary>
    /// A channel data reader that obtains its data from a remote SqlRace server
    /// </summary>
    internal class RemoteChannelDataReader : RemoteRepositoryBase, IMutableChannelDataReader
    {
        public RemoteChannelDataReader(Infrastructure.DataProviders.ISessionContext sessionContext,
                                       IRemoteConnectionManager remoteConnectionManager,
                                       IClientMessagingCounters clientMessagingCounters)
            : base(sessionContext, remoteConnectionManager, clientMessagingCounters)
        {
        }

        /// <summary>
        /// Raw segment reads are not forwarded to the server, so any call ends in
        /// NotSupportedException rather than an empty list.
        /// </summary>
        public IList<DataSegmentBase> GetDataForChannel(Infrastructure.DataProviders.ISessionContext sessionContext, uint channelId,
                                                        ChannelDataSourceType channelType, long startTimeStamp, long endTimeStamp)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        public IList<DataSegmentBase> GetDataForChannel(Infrastructure.DataProviders.ISessionContext sessionContext, uint channelId, long startTimeStamp, long endTimeStamp)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        public TimeRange? GetChannelTimeRange(Infrastructure.DataProviders.ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        /// <summary>
        /// Intentionally empty: registering a channel has no effect, and a later GetChannel for it
        /// still throws.
        /// </summary>
        public void AddChannel(IChannel channel)
        {
        }

        public ICacheChannel GetChannel(Infrastructure.DataProviders.ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        public List<ICacheChannel> GetChannels(IEnumerable<IChannel> cacheChannels)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        public TimeRange GetExtendedRange(Infrastructure.DataProviders.ISessionContext sessionContext, uint channelId, ChannelDataSourceType channelType, long startTimestamp, long endTimestamp)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        /// <summary>
        /// Ignored, because there is no local coverage state for the cursor to move.
        /// </summary>
        public void SetCoverageCursor(long coverageCursor)
        {
        }

        public IMapper GetMapper(string mapperName, string parameterName)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        /// <summary>
        /// Only the mapper name, the request type and the times go into the message; parameterName
        /// is not sent. A null reply yields an empty array, so with three input times and no reply
        /// the caller gets length 0, not 3, and must not index the result by input position. A
        /// non-null reply of another message type fails the explicit cast with
        /// InvalidCastException.
        /// </summary>
        public double[] GetMappedValues(string mapperName, string parameterName, long[] times)
        {
            var mapperData = new MappedValuesRequestMessage(SessionContext.SessionKey, SessionContext.ConnectionString, mapperName,
                                                            MappingRequestType.Values, times);

            var response = (MappedValuesResponseMessage)SendAndReceiveMessage(mapperData);

            return response != null ? response.Values : new double[0];
        }

        /// <summary>
        /// Mirror of GetMappedValues with MappingRequestType.Timestamps: values go out, Times come
        /// back, and a null reply yields an empty long array.
        /// </summary>
        public long[] GetMappedTimestamps(string mapperName, string parameterName, double[] values)
        {
            var mapperData = new MappedValuesRequestMessage(SessionContext.SessionKey, SessionContext.ConnectionString, mapperName,
                                                            MappingRequestType.Timestamps, values);

            var response = (MappedValuesResponseMessage)SendAndReceiveMessage(mapperData);

            return response != null ? response.Times : new long[0];
        }

        public TimeRange GetRequestTimerange(IParameterData data)
        {
            throw new NotSupportedException("Remotely accessing channel data reader is not supported.");
        }

        /// <summary>
        /// No resources are held here beyond what the base class manages.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
