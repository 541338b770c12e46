/*
 * Holds one time-bounded page of cached items, either as an encoded chunk (ChunkCachePage) or as a
 * decoded list (DataCachePage). Adding an item or a chunk returns the pages that replace this one.
 * Data that starts after the page's end keeps the page and is added beside it or appended, while
 * overlapping data forces a decode and a merge. The merge gives one list priority on overlaps,
 * splits its output at a soft size cap, and packs finished pages back into chunks. The adapter is
 * passed into each call, so a page knows nothing about the concrete message type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using SELNEVO.RTA.Model.Data;

namespace PRIDETIX.SqlRace.RTA.Cache;

internal abstract class CachePage<T> where T : IMessage
{
    public abstract long StartTime { get; }
    public abstract long EndTime { get; }


    public abstract IList<T> AsData(ICacheDataAdapter<T> adapter);

    public abstract IList<CachePage<T>> AddData(T addedData, ICacheDataAdapter<T> adapter);

    public abstract IList<CachePage<T>> AddChunk(Chunk addedChunk, ICacheDataAdapter<T> adapter);


    public static CachePage<T> OfChunk(Chunk chunk)
    {
        return new ChunkCachePage(chunk);
    }

    public static CachePage<T> OfData(T data, long startTime, long endTime)
    {
        var items = new[] {data};
        // The size estimate counts one extra byte per item on top of the message size, the same
        // rule that RepeatedFieldSize applies.
        var dataSize = 1 + data.CalculateSize();

        return new DataCachePage(items, dataSize, startTime, endTime);
    }

    public static CachePage<T> OfData(IList<T> data, long startTime, long endTime)
    {
        // An empty list is rejected because merging and page bounds read the first and last items.
        if (data.Count == 0)
            throw new ArgumentOutOfRangeException(nameof(data));

        var dataSize = data.Sum(d => 1 + d.CalculateSize());

        return new DataCachePage(data, dataSize, startTime, endTime);
    }

    private sealed class ChunkCachePage : CachePage<T>
    {
        private readonly Chunk chunk;
        /// <summary>
        /// The weak reference lets repeated AsData calls reuse the decoded list while it is still
        /// alive; once the GC reclaims it, the list is decoded again from the chunk.
        /// </summary>
        private readonly WeakReference<IList<T>> unpackedData = new(null);

        public ChunkCachePage(Chunk chunk)
        {
            this.chunk = chunk;
        }

        public override long StartTime => chunk.StartTime;
        public override long EndTime => chunk.EndTime;


        public override IList<T> AsData(ICacheDataAdapter<T> adapter)
        {
            if (unpackedData.TryGetTarget(out var data))
                return data;

            data = adapter.UnpackData(chunk.Data);
            unpackedData.SetTarget(data);

            return data;
        }

        public override IList<CachePage<T>> AddData(T addedData, ICacheDataAdapter<T> adapter)
        {
            // When the item starts after this chunk ends, the chunk is kept as it is and the item
            // gets its own single-item page.
            if (adapter.DataStartTime(addedData) > EndTime)
                return new CachePage<T>[] {this, new DataCachePage(addedData, adapter)};

            // An overlap needs the decoded items, so the chunk becomes a list page, sized by its
            // unpacked length, which then does the insert or merge.
            return new DataCachePage(AsData(adapter), chunk.Data.UnpackedLength, StartTime, EndTime)
                .AddData(addedData, adapter);
        }

        public override IList<CachePage<T>> AddChunk(Chunk addedChunk, ICacheDataAdapter<T> adapter)
        {
            // A chunk that starts after this one ends is kept whole as a second page, with no
            // decoding.
            if (addedChunk.StartTime > EndTime)
                return new CachePage<T>[] {this, new ChunkCachePage(addedChunk)};

            return new DataCachePage(AsData(adapter), chunk.Data.UnpackedLength, StartTime, EndTime)
                .AddChunk(addedChunk, adapter);
        }
    }

    private sealed class DataCachePage : CachePage<T>
    {
        /// <summary>
        /// The cap is soft: the merge never leaves a list empty, so one oversized item still forms
        /// a page above 65536 bytes.
        /// </summary>
        private const int SoftPageCap = 65536;

        private readonly IList<T> data;
        private readonly int dataSize;

        public DataCachePage(T data, ICacheDataAdapter<T> adapter)
        {
            this.data = new[] {data};
            dataSize = 1 + data.CalculateSize();

            StartTime = adapter.DataStartTime(data);
            EndTime = adapter.DataEndTime(data);
        }

        public DataCachePage(IList<T> data, int dataSize, long startTime, long endTime)
        {
            this.data = data;
            this.dataSize = dataSize;

            StartTime = startTime;
            EndTime = endTime;
        }

        public override long StartTime { get; }
        public override long EndTime { get; }


        public override IList<T> AsData(ICacheDataAdapter<T> adapter)
        {
            return data;
        }

        public override IList<CachePage<T>> AddData(T addedData, ICacheDataAdapter<T> adapter)
        {
            var addStartTime = adapter.DataStartTime(addedData);
            var addEndTime = adapter.DataEndTime(addedData);
            var addDataSize = RepeatedFieldSize(addedData);

            //Fast route only if the page doesn't grow too much
            if (dataSize + addDataSize <= SoftPageCap)
            {
                //Fast route for appending
                if (addStartTime > EndTime)
                {
                    // A new list is built instead of adding to the current one, because that list
                    // may be the same decoded list a ChunkCachePage caches through its weak
                    // reference.
                    var newSize = dataSize + addDataSize;
                    var newData = new List<T>(data.Count + 1);

                    newData.AddRange(data);
                    newData.Add(addedData);

                    return new CachePage<T>[] {new DataCachePage(newData, newSize, StartTime, addEndTime)};
                }

                //Fast route for inserting in empty space
                var index = BinarySearch(data, adapter, addStartTime);

                // A negative result means no item starts exactly at the new start, and ~index is
                // the insertion point; an exact match falls through to the merge.
                if (index < 0)
                {
                    var insertIndex = ~index;

                    // The item is inserted directly only into a true gap: with items [0-10] and
                    // [30-40] and a new item [15-20], the insertion point is 1, 10 < 15 and 30 >
                    // 20, so it goes between them.
                    if (insertIndex == 0 || adapter.DataEndTime(data[insertIndex - 1]) < addStartTime)
                        if (insertIndex == data.Count || adapter.DataStartTime(data[insertIndex]) > addEndTime)
                        {
                            var newSize = dataSize + addDataSize;
                            var newData = new List<T>(data.Count + 1);

                            newData.AddRange(data.Take(insertIndex));
                            newData.Add(addedData);
                            newData.AddRange(data.Skip(insertIndex));

                            return new CachePage<T>[]
                            {
                                new DataCachePage(newData, newSize, Math.Min(StartTime, addStartTime),
                                    Math.Max(EndTime, addEndTime))
                            };
                        }
                }
            }

            //Otherwise both lists need to be merged
            return BiasedMerge(new[] {addedData}, data, adapter, addEndTime);
        }

        public override IList<CachePage<T>> AddChunk(Chunk addedChunk, ICacheDataAdapter<T> adapter)
        {
            //Fast route for appending
            if (addedChunk.StartTime > EndTime)
                return new CachePage<T>[] {this, new ChunkCachePage(addedChunk)};

            // The chunk overlaps this page, so its items must be decoded before they can be
            // merged.
            var addedData = adapter.UnpackData(addedChunk.Data);

            //Same fast route, but empty
            if (addedData.Count == 0)
                return new CachePage<T>[] {this};

            // Existing items are primary here, so where they overlap a chunk item they win;
            // packing covers pages that end by the chunk's end.
            return BiasedMerge(data, addedData, adapter, addedChunk.EndTime);
        }


        /// <summary>
        /// Merges two time-ordered lists, and a secondary item is dropped when it overlaps a
        /// primary item. Example: primary [10-20] and secondary [0-5], [15-25], [30-40] give [0-5],
        /// [10-20], [30-40], and [15-25] is dropped because it starts before 20.
        /// </summary>
        private static IList<CachePage<T>> BiasedMerge(IList<T> priList, IList<T> secList, ICacheDataAdapter<T> adapter,
            long packUpTo)
        {
            var combinedData = new List<T>(128);
            var combinedDataLists = new List<(List<T> Data, int DataSize)>();
            var combinedDataSize = 0;

            // A new list is started when the next item would push the current one past the cap,
            // but only if the current list is non-empty, so no list is ever left empty.
            void AddCombinedData(T data)
            {
                var dataSize = RepeatedFieldSize(data);

                if (combinedData.Count > 0 && combinedDataSize + dataSize > SoftPageCap)
                {
                    combinedDataLists.Add((combinedData, combinedDataSize));

                    combinedData = new List<T>(128);
                    combinedDataSize = 0;
                }

                combinedData.Add(data);
                combinedDataSize += dataSize;
            }


            // The end time of the last primary item added; a secondary item survives only if it
            // starts after this.
            var prevEndTime = -1L;

            var priIndex = 0;
            var secIndex = 0;

            // Both lists are read at index 0, so both must be non-empty; AddChunk returns early
            // when the decoded chunk is empty.
            var priItem = priList[priIndex];
            var secItem = secList[secIndex];

            while (true)
            {
                var priItemStartTime = adapter.DataStartTime(priItem);
                var secItemEndTime = adapter.DataEndTime(secItem);

                // The primary item goes first whenever it starts no later than the current
                // secondary item ends, so it can shadow that item.
                if (priItemStartTime <= secItemEndTime)
                {
                    AddCombinedData(priItem);
                    prevEndTime = adapter.DataEndTime(priItem);

                    if (++priIndex == priList.Count)
                        break;

                    priItem = priList[priIndex];

                    continue;
                }

                // The secondary item lies wholly before the current primary item, and it is kept
                // only if it also clears the previous primary item.
                if (adapter.DataStartTime(secItem) > prevEndTime)
                    AddCombinedData(secItem);

                if (++secIndex == secList.Count)
                    break;

                secItem = secList[secIndex];
            }

            // After the loop breaks, the item at the current index of the other list has not been
            // added yet, so both tail loops start from the current indexes.
            for (; priIndex < priList.Count; priIndex++)
                AddCombinedData(priList[priIndex]);

            for (; secIndex < secList.Count; secIndex++)
            {
                secItem = secList[secIndex];

                if (adapter.DataStartTime(secItem) > prevEndTime)
                    AddCombinedData(secItem);
            }

            // The last partial list is still open and has to be added by hand.
            if (combinedData.Count > 0)
                combinedDataLists.Add((combinedData, combinedDataSize));

            return CreateCachePages(combinedDataLists, adapter, packUpTo);
        }

        /// <summary>
        /// Gives the size an item adds to its list, one byte more than the message itself.
        /// </summary>
        private static int RepeatedFieldSize(IMessage data)
        {
            return 1 + data.CalculateSize();
        }

        /// <summary>
        /// Returns the index of an item whose start equals the given time, or else the complement
        /// of the insertion point: for starts [0, 30] and time 15 the loop ends with loBound 1 and
        /// returns ~1 = -2.
        /// </summary>
        private static int BinarySearch(IList<T> data, ICacheDataAdapter<T> adapter, long time)
        {
            var loBound = 0;
            var hiBound = data.Count - 1;

            while (loBound <= hiBound)
            {
                // The midpoint is taken as an offset from loBound so that loBound + hiBound cannot
                // overflow.
                var index = loBound + ((hiBound - loBound) >> 1);
                var indexStartTime = adapter.DataStartTime(data[index]);

                if (indexStartTime < time)
                {
                    loBound = index + 1;
                    continue;
                }

                if (indexStartTime > time)
                {
                    hiBound = index - 1;
                    continue;
                }

                return index;
            }

            return ~loBound;
        }

        private static IList<CachePage<T>> CreateCachePages(List<(List<T> Data, int DataSize)> dataLists,
            ICacheDataAdapter<T> adapter, long packUpTo)
        {
            var cachePages = new List<CachePage<T>>(dataLists.Count);

            foreach (var cfg in dataLists)
            {
                var (data, dataSize) = cfg;

                var pageStartTime = adapter.DataStartTime(data[0]);
                // The page spans from the first item's start to the last item's end, which relies
                // on the list being sorted by time.
                var pageEndTime = adapter.DataEndTime(data[^1]);

                // Lists that end by packUpTo are packed into chunks; later ones stay as lists, so
                // further appends can extend them without decoding.
                if (pageEndTime <= packUpTo)
                {
                    var chunkData = adapter.PackData(data);
                    var chunk = new Chunk(pageStartTime, pageEndTime, chunkData);

                    cachePages.Add(new ChunkCachePage(chunk));

                    continue;
                }

                cachePages.Add(new DataCachePage(data, dataSize, pageStartTime, pageEndTime));
                //Pack later
            }

            return cachePages;
        }
    }
}
