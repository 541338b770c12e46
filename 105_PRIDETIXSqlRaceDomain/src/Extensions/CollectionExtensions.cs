/*
 * Provides general collection helpers. They cover a recursive binary search that returns the
 * bitwise complement of the insertion point on a miss, batching, parameter mapping collection and
 * count-prefixed serialization of item lists. They also detect sample bursts in status arrays and
 * pick the newest data stream per start timestamp. The ISerializer helpers write an Int32 count
 * followed by each item as a byte array, and DeserializeItems and the ISerializer
 * DeserializeItemsWithCount read that layout back. The IStreamSerializer2 helpers write the count
 * and then each item straight into the stream. SerializeItems writes no count, so its output does
 * not match either count-reading method.
 */
using System.Buffers;
using Google.Protobuf;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Searches the whole list, which must already be sorted in the order the comparer implies.
        /// comparer(item, value) is positive when the item lies above the value. A hit returns its
        /// index; a miss returns a negative value. An empty list gives high=-1 and low=0, so the
        /// result is ~0 = -1.
        /// </summary>
        public static int BinarySearch<T, TV>(this IList<T> list, TV value, Func<T, TV, int> comparer)
        {
            return list.BinarySearch(value, 0, list.Count - 1, comparer);
        }

        private static int BinarySearch<T, TV>(this IList<T> list, TV value, int low, int high, Func<T, TV, int> comparer)
        {
            if (high < low)
            {
                // ~low encodes where value would be inserted as a negative number. For example, a
                // value above all 3 items ends with low=3 and returns -4, and ~(-4) recovers 3.
                return ~low;
            }

            // Computing low + (high-low)/2 avoids the int overflow that low+high could hit on very
            // large lists.
            var mid = low + ((high - low) / 2);
            if (comparer(list[mid], value) > 0)
            {
                // Each call halves the range, so the recursion is about log2(Count) deep.
                return list.BinarySearch(value, low, mid - 1, comparer);
            }

            // Equality returns mid immediately, so with duplicate keys the index found can be any
            // matching one, not necessarily the first.
            return comparer(list[mid], value) < 0 ? list.BinarySearch(value, mid + 1, high, comparer) : mid;
        }

        /// <summary>
        /// Follows the same contract as the comparer overload, ordering by T.CompareTo instead.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, T value) where T : IComparable<T>
        {
            return list.BinarySearch(value, 0, list.Count - 1);
        }

        private static int BinarySearch<T>(this IList<T> list, T value, int low, int high) where T : IComparable<T>
        {
            if (high < low)
            {
                return ~low;
            }

            var mid = low + ((high - low) / 2);
            if (list[mid].CompareTo(value) > 0)
            {
                return list.BinarySearch(value, low, mid - 1);
            }

            return list[mid].CompareTo(value) < 0 ? list.BinarySearch(value, mid + 1, high) : mid;
        }

        public static IEnumerable<T> Except<T>(this IEnumerable<T> enumerable, T element)
        {
            // LINQ Except is a set operation, so besides dropping element it also removes
            // duplicate items from the result.
            return enumerable.Except(new[] { element });
        }

        /// <summary>
        /// Runs eagerly over the whole sequence. An exception from action ends the loop at that
        /// item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> value, Action<T> action)
        {
            foreach (var item in value)
            {
                action(item);
            }
        }

        /// <summary>
        /// Calls action for each full batch of batchSize items and then once more for the
        /// remainder. The final call happens even when the remainder is empty: 6 items in batches
        /// of 3 call action with 3, 3 and 0 items, and an empty input calls it once with an empty
        /// list. The same List instance is cleared after each call, so action must not keep a
        /// reference to it.
        /// </summary>
        public static void BatchAction<T>(this IEnumerable<T> items, int batchSize, Action<IList<T>> action)
        {
            var batch = new List<T>(batchSize);
            foreach (var item in items)
            {
                batch.Add(item);
                if (batch.Count == batchSize)
                {
                    action(batch);
                    batch.Clear();
                }
            }
            action(batch);
        }

        /// <summary>
        /// Flattens the channel and group mappings of all parameters into two new lists in
        /// parameter order. Mappings repeated across parameters are kept.
        /// </summary>
        internal static void GetMappingsForParameters(this IEnumerable<ParameterBase> parameters, out List<KeyValuePair<string, uint>> channelMappings, out List<KeyValuePair<string, string>> groupMappings)
        {
            channelMappings = new List<KeyValuePair<string, uint>>();
            groupMappings = new List<KeyValuePair<string, string>>();

            foreach (var parameter in parameters)
            {
                channelMappings.AddRange(parameter.GetChannelMappings());
                groupMappings.AddRange(parameter.GetGroupMappings());
            }
        }

        internal static byte[] GetBinary<T>(this IEnumerable<T> collection, ISerializer<T> serializer)
        {
            using (var stream = new MemoryStream())
            {
                // Count() may enumerate the collection separately from the Select below, so both
                // passes must see the same items or the prefix will not match.
                stream.WriteInt32(collection.Count());
                foreach (var item in collection.Select(serializer.Serialize))
                {
                    stream.WriteByteArray(item);
                }

                return stream.ToArray();
            }
        }

        internal static void SerializeToStream<T>(this IEnumerable<T> collection, ISerializer<T> serializer, Stream stream)
        {
            // Non-list input is materialised once so that the count written and the items written
            // come from a single enumeration.
            var items = collection as IList<T> ?? collection.ToList();
            stream.WriteInt32(items.Count);
            foreach (var item in items.Select(serializer.Serialize))
            {
                stream.WriteByteArray(item);
            }
        }

        /// <summary>
        /// For arguments whose static type implements ICollection&lt;T&gt;, C# picks this overload
        /// over the IEnumerable one and takes Count directly.
        /// </summary>
        internal static void SerializeToStream<T>(this ICollection<T> collection, ISerializer<T> serializer, Stream stream)
        {
            stream.WriteInt32(collection.Count);
            foreach (var item in collection.Select(serializer.Serialize))
            {
                stream.WriteByteArray(item);
            }
        }
        
        /// <summary>
        /// Reads the count-prefixed byte-array layout from the stream's current position and leaves
        /// the stream just after the last item. A negative count makes the List constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static List<T> DeserializeItems<T>(this Stream stream, ISerializer<T> serializer)
        {
            var count = stream.ReadInt32();
            var items = new List<T>(count);

            for (var i = 0; i < count; i++)
            {
                var data = stream.ReadByteArray();
                var metadata = serializer.Deserialize(data);
                items.Add(metadata);
            }

            return items;
        }

        /// <summary>
        /// Same as DeserializeItems, but over a whole byte array such as one produced by GetBinary.
        /// </summary>
        public static List<T> DeserializeItemsWithCount<T>(this byte[] itemsData, ISerializer<T> serializer)
        {
            using (var memoryStream = new MemoryStream(itemsData))
            {
                var count = memoryStream.ReadInt32();
                var items = new List<T>(count);

                for (var i = 0; i < count; i++)
                {
                    var data = memoryStream.ReadByteArray();
                    var metadata = serializer.Deserialize(data);
                    items.Add(metadata);

                }
                return items;
            }
        }

        /// <summary>
        /// Each item is read straight from the shared stream with no per-item length wrapper,
        /// matching the output of SerializeItemsWithCount.
        /// </summary>
        public static List<T> DeserializeItemsWithCount<T>(this byte[] itemsData, IStreamSerializer2<T> serializer)
        {
            using (var memoryStream = new MemoryStream(itemsData))
            {
                var count = memoryStream.ReadInt32();
                var items = new List<T>(count);

                for (var i = 0; i < count; i++)
                {
                    var metadata = serializer.Deserialize(memoryStream);
                    items.Add(metadata);
                }

                return items;
            }
        }

        /// <summary>
        /// Writes the count and then each item directly into the stream. This is the inverse of the
        /// IStreamSerializer2 overload of DeserializeItemsWithCount.
        /// </summary>
        public static byte[] SerializeItemsWithCount<T>(this ICollection<T> items, IStreamSerializer2<T> serializer)
        {
            using (var memoryStream = new MemoryStream())
            {
                memoryStream.WriteInt32(items.Count);

                foreach (var item in items)
                {
                    serializer.Serialize(item, memoryStream);
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Writes no count prefix, so whoever reads the output must already know how many items
        /// follow.
        /// </summary>
        public static byte[] SerializeItems<T>(this ICollection<T> items, IStreamSerializer2<T> serializer)
        {
            using (var memoryStream = new MemoryStream())
            {
                foreach (var item in items)
                {
                    serializer.Serialize(item, memoryStream);
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Finds contiguous runs of entries whose masked Sample value is non-zero and calls
        /// processSampleBurst(start, length) for each run in order. For example, [0, S, S, 0, S]
        /// gives (1, 2) when index 3 is reached and (4, 1) after the loop. An empty array produces
        /// no calls.
        /// </summary>
        public static void ProcessSampleBursts(this DataStatusType[] status, Action<int, int> processSampleBurst)
        {
            int start = 0, end = 0;
            var processingBurst = false;
            DataStatusType previousDataStatusType = default;
            for (var i = 0; i < status.Length; i++)
            {
                // Masking with Sample strips every other status bit, so only the Sample bits
                // decide where runs start and end.
                var normalisedDataStatusType = status[i] & DataStatusType.Sample;

                // previousDataStatusType starts at the default, 0, so a sample at index 0 opens a
                // run at 0.
                if (normalisedDataStatusType != previousDataStatusType && normalisedDataStatusType != 0)
                {
                    start = i;
                    processingBurst = true;
                }

                // The first zero after a run closes it: the length is this index minus start.
                if (normalisedDataStatusType != previousDataStatusType && normalisedDataStatusType == 0)
                {
                    end = i;
                    processingBurst = false;
                    processSampleBurst(start, end - start);
                }

                previousDataStatusType = normalisedDataStatusType;
            }

            // A run still open at the end has no closing zero, so it is reported here with end set
            // to the array length.
            if (!processingBurst)
            {
                return;
            }

            end = status.Length;
            processSampleBurst(start, end - start);
        }

        /// <summary>
        /// Keeps one stream per StartTimestamp, the one whose DataFileStreamInfo.CreateDateTime is
        /// latest. Because the comparison uses &lt;=, a tie goes to the entry that comes later in
        /// the list. For example, two streams at timestamp 100 with equal create times leave the
        /// second one.
        /// </summary>
        internal static Dictionary<long, ChannelDataStreamInfo> GetLatestFilestreamForTimestampByCreateDateTime(this List<ChannelDataStreamInfo> channelDataStreamInfos)
        {
            // 128 is only the dictionary's initial capacity; it grows as needed.
            var latestStreamsForTimestamps = new Dictionary<long, ChannelDataStreamInfo>(128);
            var channelDataStreamInfosCount = channelDataStreamInfos.Count;

            for (var i = 0; i < channelDataStreamInfosCount; i++)
            {
                var currentChannelDataStreamInfo = channelDataStreamInfos[i];
                var timestamp = currentChannelDataStreamInfo.StartTimestamp;
                var createDateTime = currentChannelDataStreamInfo.DataFileStreamInfo.CreateDateTime;

                if (latestStreamsForTimestamps.TryGetValue(timestamp, out var previousChannelDataStreamInfo))
                {
                    // If create dateTime of current stream is greater than or equal to the previous stream, make current the stream for timestamp
                    if (previousChannelDataStreamInfo.DataFileStreamInfo.CreateDateTime <= createDateTime)
                    {
                        latestStreamsForTimestamps[timestamp] = currentChannelDataStreamInfo;
                    }
                }
                else
                {
                    latestStreamsForTimestamps[timestamp] = currentChannelDataStreamInfo;
                }
            }

            return latestStreamsForTimestamps;
        }

        internal static int SafeCount<T>(this IEnumerable<T> items)
        {
            // A null sequence counts as 0. Anything that is not a collection is enumerated in full
            // to count it.
            return items == null ? 0 : items.Count();
        }

        public static Dictionary<long, ChannelDataStreamInfo> GetDataStreamInfosGetForChannel(this IDictionary<uint, List<ChannelDataStreamInfo>> dataStreamIndicesByChannel, uint channelId)
        {
            // A channel with no entry yields a new empty dictionary, never null. Otherwise the
            // latest-per-timestamp map is rebuilt on every call.
            return dataStreamIndicesByChannel.TryGetValue(channelId, out var channelFiles)
                ? channelFiles.GetLatestFilestreamForTimestampByCreateDateTime()
                : new Dictionary<long, ChannelDataStreamInfo>();
        }

        public static TimeRange? GetTimerangeForChannel(this Dictionary<uint, KeyValuePair<long, TimeRange>> timerangesByChannel,
            uint channelId)
        {
            // The stored pair's long Key is ignored; only its TimeRange is returned, or null when
            // the channel has no entry.
            if (timerangesByChannel.TryGetValue(channelId, out var channelTimerange))
            {
                return channelTimerange.Value;
            }
            
            return default(TimeRange?);
        }

        public static byte[] ConvertToBytes(this float[] floatArray)
        {
            // Uses 4 bytes per float, so 3 floats give 12 bytes. BlockCopy copies the raw memory,
            // so the bytes follow the platform's byte order.
            byte[] byteArray = new byte[floatArray.Length * 4];
            Buffer.BlockCopy(floatArray, 0, byteArray, 0, byteArray.Length);
            return byteArray;
        }

        /// <returns>Sequence not containing items of given type</returns>
        public static IEnumerable<T> NotOfType<T>(this IEnumerable<T> sequence, Type type)
        {
            // Matches the exact runtime type only, so subclasses of type stay in the sequence. A
            // null item throws NullReferenceException when GetType is called.
            return sequence.Where(x => x.GetType() != type);
        }

        /// <returns>Sequence not containing any items that can be cast to given type</returns>
        public static IEnumerable<T> NotOfType<T, TExclude>(this IEnumerable<T> sequence)
        {
            // The is test also drops subclasses and implementers of TExclude. Null items are kept,
            // because null is never TExclude.
            return sequence.Where(x => !(x is TExclude));
        }

    }
}
