/*
 * Packs a collection of flushable items into one byte array as an item count followed by each
 * item's bytes as a byte array. It rebuilds the collection with a decoder that the caller
 * supplies.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class FlushableItemCollectionSerializer
    {
        /// <summary>
        /// fromBytes must reverse what each item's GetBytes produces. A count of zero gives an
        /// empty collection.
        /// </summary>
        public IFlushableItemCollection<IFlushable> Deserialize(byte[] data, Func<byte[], IFlushable> fromBytes)
        {
            FlushableItemCollection<IFlushable> flushableItemCollection = new FlushableItemCollection<IFlushable>();

            using (var memoryStream = new MemoryStream(data))
            {
                var itemCount = memoryStream.ReadInt32();

                for (int i = 0; i < itemCount; ++i)
                {
                    byte[] itemBytes = memoryStream.ReadByteArray();
                    IFlushable item = fromBytes(itemBytes);
                    flushableItemCollection.Add(item);
                }
            }
            
            return flushableItemCollection;
        }

        public byte[] Serialize(IFlushableItemCollection<IFlushable> item)
        {
            using (var memoryStream = new MemoryStream())
            {
                // TotalCount must equal the number of items the enumeration yields, or Deserialize
                // will read the wrong number of arrays.
                memoryStream.WriteInt32(item.TotalCount);

                foreach (var i in item)
                {
                    byte[] itemBytes = i.GetBytes();
                    memoryStream.WriteByteArray(itemBytes);
                }

                return memoryStream.ToArray();
            }
        }
    }
}
