using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Cache;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Periodic
{
    using InversionOfControl;
    /// <summary>
    /// Slot reader writer base for accessing/manipulation periodic data linked to a Session in memory.
    /// </summary>
    internal abstract class PeriodicSlotReaderWriterBase : SlotReaderWriterBase
    {
        private readonly object serializerLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="SlotReaderWriterBase"/> class.
        /// </summary>
        /// <param name="memoryManager">The memory manager in which this slot reader/writer resides.</param>
        /// <param name="channel">The channel owning this slot.</param>
        /// <param name="channelDataStreamInfo">Data Stream Information</param>
        protected PeriodicSlotReaderWriterBase(Session session, Interfaces.IMemoryManager memoryManager,
            IChannel channel, DataLocation dataLocation, ChannelDataStreamInfo channelDataStreamInfo)
            : base(session, memoryManager, channel, dataLocation, channelDataStreamInfo)
        {
        }


        protected ChannelDeltas ChannelDeltas { get; set; }

        internal long Interval { get; set; }

        /// <summary>
        /// The writer's serializer version is used, which can differ from the version chosen for
        /// reading in Populate.
        /// </summary>
        protected void SerializeDeltas(PersistenceBuffer data)
        {
            var serializer = DatabaseSerializerFactory.GetInstance<ISerializerV2<ChannelDeltas>>(GetVersionForWritingFilestream());
            serializer.Serialize(ChannelDeltas, data);
        }

        /// <summary>
        /// The sample bytes and the deltas must come from the same filestream version, so a single
        /// version is read once and used for both.
        /// </summary>
        public override void Populate(byte[] partData, byte[] deltas)
        {
            //Extract the sample data bytes->slot buffer
            var fileStreamVersion = GetVersionForReadingFilestream();

            var decompressor = DatabaseSerializerFactory.GetInstance<IDataCompressorV2>(fileStreamVersion);
            // The data is decompressed straight into the existing slot storage, so SlotReference
            // must already be configured.
            decompressor.Decompress(partData, SlotReference.SlotStorage);

            var serializer =
                DatabaseSerializerFactory.GetInstance<ISerializerV2<ChannelDeltas>>(fileStreamVersion);
            ChannelDeltas = serializer.Deserialize(deltas);
            
        }

        public override bool Serialize(PersistenceBuffer data, PersistenceBuffer deltasData)
        {
            //We need this lock because the cache can request a flush, and while this is being serialized the writer might get new data
            lock (serializerLock)
            {
                //Slots that are pending update/already flushed are null, so never need to be updated
                //Slots that have never been modified will have the same value on both ends and not need to be updated                
                if (ShouldBeFlushed())
                {
                    //Collect all the data in one data object
                    GetDataBytes(data);

                    //Serialize it as well (to series of blocks in limited size chunks)
                    SerializeDeltas(deltasData);
                    
                    //Slot data should contain atleast one sample, or deltas should not be empty
                    return data.Length > 0 || deltasData.Length > 0;
                }

                return false;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The deltas are disposed only on an explicit dispose, not from a finalizer.
                ChannelDeltas.SafeDispose();
            }

            base.Dispose(disposing);
        }
    }
}
