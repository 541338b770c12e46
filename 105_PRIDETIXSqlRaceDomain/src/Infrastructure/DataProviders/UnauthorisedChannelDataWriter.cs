using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.SubSampledData;
using PRIDETIX.SqlRace.Domain.Repositories.Sessions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    /// <summary>
    /// An Unauthorised class.  This class is designed to only allow data to be added to the MetaData to the SqlRace Session
    /// </summary>
    internal class UnauthorisedChannelDataWriter : ChannelDataWriter
    {
        #region Constants

        /// <summary>
        /// Every data write that this class blocks throws AuthenticationException with this
        /// message.
        /// </summary>
        private const string Message = "UnauthorisedChannelDataWriter: Adding data to the session not authorised - Invalid Licence.";

        #endregion

        #region Data Members

        /// <summary>
        /// The Row Data Provider
        /// </summary>
        private readonly IRowDataProvider rowDataProvider;

        #endregion

        /// <summary>
        /// UnauthorisedChannelDataWriter
        /// Creates the Channel Writer 
        /// </summary>
        public UnauthorisedChannelDataWriter(Session session, IPeriodicDataProvider periodicDataProvider, IRowDataProvider rowDataProvider,
            ISynchroDataProvider synchroDataProvider, ISubSampledDataProvider subSampledDataProvider, IMemoryManager memoryManager, 
            ISessionMetaDataDal sessionMetaDataDal, IScalarDataProvider scalarDataProvider)
            : base(session, periodicDataProvider, rowDataProvider, synchroDataProvider, subSampledDataProvider, memoryManager, sessionMetaDataDal, scalarDataProvider)
        {
            this.rowDataProvider = rowDataProvider;
        }

        /// <summary>
        /// Write the periodic block to the store
        /// </summary>
        /// <param name="channelId">Channel Id</param>
        /// <param name="sampleTimestamp">Timestamp of Block</param>
        /// <param name="sampleCount">Number of Samples in the Block</param>
        /// <param name="data">Block Data</param>
        /// <param name="notifyClient">Notify Client</param>
        public override void AddPeriodicData(uint channelId, long sampleTimestamp, int sampleCount, byte[] data, bool notifyClient)
        {
            // Every periodic write is refused, whatever the channel.
            throw new AuthenticationException(Message);  
        }

        /// <summary>
        /// Write the row to the store
        /// </summary>
        /// <param name="timestamp">Event Timestamp</param>
        /// <param name="channels">Channels in Event</param>
        /// <param name="data">Payload For Event</param>
        /// <param name="notifyClient">Notify Client</param>
        public override void AddRowData(long timestamp, IReadOnlyList<uint> channels, byte[] data, bool notifyClient)
        {
            // The whole row is refused if any channel in it is stored outside memory. When every
            // channel is in memory or unknown, nothing is written and no error is raised.
            var count = channels.Count;
            for (var i = 0; i < count; i++)
            {
                var channelId = channels[i];
                {
                    // An unknown channel (null) does not cause a refusal.
                    var rowChannel = rowDataProvider.GetChannel(channelId);
                    if (rowChannel is not null && !rowChannel.InMemory)
                    {
                        throw new AuthenticationException(Message);
                    }
                }
            }
        }

        /// <summary>
        /// Write the row to the store
        /// </summary>
        /// <param name="channelId">Channel Id</param>
        /// <param name="timestamps">Timestamps</param>
        /// <param name="data">Payload For Event</param>
        /// <param name="notifyClient">Notify Client</param>
        public override void AddRowData(uint channelId, long[] timestamps, byte[] data, int channelSizeInBytes, bool notifyClient)
        {
            // The write is refused only for a known channel that is not in memory. Otherwise the
            // call returns without writing anything.
            var rowChannel = rowDataProvider.GetChannel(channelId);
            if (rowChannel is not null && !rowChannel.InMemory)
            {
                throw new AuthenticationException(Message);
            }
        }

        /// <summary>
        /// Write the scalar to the store
        /// </summary>
        /// <param name="channelId">Channel Id</param>
        /// <param name="data">Scalar Payload</param>
        public override void AddScalarData(uint channelId, byte[] data)
        {
            // Every scalar write is refused.
            throw new AuthenticationException(Message);
        }

        /// <summary>
        /// Write the sub sample data
        /// </summary>
        /// <param name="channelId">Channel Id</param>
        /// <param name="sampleTimestamp">Sample Timestamp</param>
        /// <param name="sampleCount">Sample Count</param>
        /// <param name="data">Sub Sampled Data</param>
        public override void AddSubSampledData(uint channelId, long sampleTimestamp, int sampleCount, MinimumMaximumMeanFloat[] data)
        {
            // Every sub-sampled write is refused.
            throw new AuthenticationException(Message);
        }

        /// <summary>
        /// Write the synchro data to the store
        /// </summary>
        /// <param name="timestamp">Event Timestamp</param>
        /// <param name="channelId">Channel Id</param>
        /// <param name="sequenceNumber">Sequence Number of Block</param>
        /// <param name="deltaScale">Delta Scale</param>
        /// <param name="data">Payload For Event</param>
        public override void AddSynchroData(long timestamp, uint channelId, byte sequenceNumber, uint deltaScale, byte[] data)
        {
            // Every synchro write is refused.
            throw new AuthenticationException(Message);
        }

        /// <summary>
        /// Copy an imported filestream to the store
        /// </summary>
        /// <param name="repository">The session's channel data stream repository</param>
        /// <param name="stream">The import, at the filestream's data</param>
        /// <param name="details">The filestream's details</param>
        public override void CopyFromStream(IChannelDataStreamRepository repository, Stream stream, FilestreamDetails details)
        {
            // Events may be imported; a filestream whose index names any channel data is refused.
            var block = new byte[details.DataLength + details.DataIndexLength + details.DeltasIndexLength];
            stream.ReadExactly(block, 0, block.Length);
            var serializer = new FileStreamIndexEntrySerializer();
            using (var index = new MemoryStream(block, (int)details.DataLength, (int)details.DataIndexLength))
            {
                while (index.Position < index.Length)
                {
                    if ((int)serializer.Deserialize(index).ChannelType != (int)ChannelDataSourceType.EventData)
                    {
                        throw new AuthenticationException(Message);
                    }
                }
            }

            base.CopyFromStream(repository, new MemoryStream(block), details);
        }
    }
}
