/*
 * Copies an EventArray's events into a reusable PersistenceBuffer and reads them back, handing
 * each event to an injected per-event serializer. Deserialize expects an Int32 count followed by
 * that many byte arrays. It adds each decoded event to the target array, where an event with a key
 * already present is dropped. Serialize sizes the buffer from GetAllEventSize before writing into
 * it.
 */
using System.IO;

using SELNEVO.Core;

using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    internal class EventArraySerializer
    {
        #region Constructors and Destructors

        public EventArraySerializer(ISerializer<Event> eventSerializer)
        {
            this.eventSerializer = eventSerializer;
        }

        #endregion

        #region Methods

        internal void Deserialize(byte[] data, EventArray eventArray)
        {
            using (var memoryStream = new MemoryStream(data))
            {
                var count = memoryStream.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var @event = this.eventSerializer.Deserialize(memoryStream.ReadByteArray());
                    // The return value of Add is ignored, so a duplicate key in the data is
                    // skipped without any error.
                    eventArray.Add(@event);
                }
            }
        }

        internal void Serialize(EventArray eventArray, PersistenceBuffer buffer)
        {
            // Serialize calls on the same instance run one at a time.
            lock (serializeLocker)
            {
                var size = eventArray.GetAllEventSize();
                // This must come before the stream is created. A MemoryStream built over an
                // existing array cannot grow, so the buffer has to be large enough already.
                buffer.EnsureCapacity(size);
                using (var bufferStream = new MemoryStream(buffer.Data))
                {
                    eventArray.GetAllEvents().SerializeToStream(this.eventSerializer, bufferStream);
                    // Length records the bytes actually written, because buffer.Data may be larger
                    // than the payload.
                    buffer.Length = (int)bufferStream.Position;
                }
            }
        }

        #endregion

        #region Fields

        private readonly ISerializer<Event> eventSerializer;

        private readonly object serializeLocker = new object();

        #endregion
    }
}
