/*
 * Keeps a time-ordered list of cache pages for one message kind (timestamped, periodic, row data
 * or events), filled either one message at a time or from packed chunks, and hands pages out as
 * mounted pages for a time window. Every add goes through one routine. If the new span starts
 * after the last page's start, it merges into that page. Otherwise a binary search over page start
 * times finds the overlapped pages, which are merged and spliced back in. The page list and the
 * overall start and end bounds are guarded by one lock on the list, shared with reads. Reads copy
 * the overlapping pages under that lock, then mount each one outside it through the subclass's
 * MountCachePage, in the requested order.
 */
using Google.Protobuf;
using SELNEVO.RTA.Model.Data;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.MountedSessions;
using PRIDETIX.SqlRace.RTA.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using Event = SELNEVO.RTA.Model.Data.Event;

namespace PRIDETIX.SqlRace.RTA.Cache
{
    internal interface IDataCache<out TPage>
    {
        TimeRange? TimeRange { get; }

        /// <summary>
        /// Takes an untyped message, so callers that only know IMessage can feed a cache of any
        /// data type.
        /// </summary>
        void AddData(IMessage data);

        void AddChunk(Chunk chunk);

        IEnumerable<TPage> ReadPages(ReadDirection pagingDirection, long? startTime, long? endTime);
    }

    /// <summary>
    /// Typed view of the same cache; the class implements both interfaces, and the IMessage
    /// overload casts and forwards to the typed one.
    /// </summary>
    internal interface IDataCache<in TData, out TPage> where TData : IMessage
    {
        TimeRange? TimeRange { get; }

        void AddData(TData data);

        void AddChunk(Chunk chunk);

        IEnumerable<TPage> ReadPages(ReadDirection pagingDirection, long? startTime, long? endTime);
    }

    internal abstract class DataCache<TData, TPage> : IDataCache<TData, TPage>, IDataCache<TPage> where TData : IMessage
    {
        private readonly ICacheDataAdapter<TData> dataAdapter;
        /// <summary>
        /// Kept sorted by StartTime by Add. The list doubles as the lock object for every read or
        /// write of itself and of the two bounds below.
        /// </summary>
        private readonly List<CachePage<TData>> pages = new();
        /// <summary>
        /// Both bounds only mean anything while pages is non-empty. TimeRange reports null in that
        /// case instead of reading them.
        /// </summary>
        private long cacheStartTime;
        private long cacheEndTime;

        protected DataCache(ICacheDataAdapter<TData> dataAdapter)
        {
            this.dataAdapter = dataAdapter;
        }

        /// <summary>
        /// Called once per selected page on each enumeration of ReadPages, outside the lock, so
        /// every enumeration builds fresh wrappers.
        /// </summary>
        protected abstract TPage MountCachePage(CachePage<TData> cachePage);

        public TimeRange? TimeRange
        {
            get
            {
                lock (pages)
                {
                    return pages.Count == 0 ? null : new TimeRange(cacheStartTime, cacheEndTime);
                }
            }
        }

        /// <summary>
        /// Each factory pairs a subclass with its matching adapter. sampleSize is passed unchanged
        /// to every mounted page as its SampleSize.
        /// </summary>
        public static DataCache<TimestampedData, IMountedDataPage> OfTimestampedData(int sampleSize)
        {
            return new TimestampedDataCache(sampleSize);
        }

        public static DataCache<PeriodicData, IMountedDataPage> OfPeriodicData(int sampleSize)
        {
            return new PeriodicDataCache(sampleSize);
        }

        /// <summary>
        /// offset is the byte position of this channel inside each row. Row readers use it to cut
        /// one sample out of every row buffer.
        /// </summary>
        public static DataCache<RowData, IMountedDataPage> OfRowData(int offset, int sampleSize)
        {
            return new RowDataCache(offset, sampleSize);
        }

        public static DataCache<Event, IMountedEventsPage> OfEvents()
        {
            return new EventsCache();
        }

        public void AddData(IMessage data)
        {
            TData typedData;
            // A null message fails this type test, so null here throws
            // ArgumentOutOfRangeException, not the ArgumentNullException of the typed overload.
            if (data is TData t)
                typedData = t;
            else
                throw new ArgumentOutOfRangeException(nameof(data));

            AddData(typedData);
        }

        public void AddData(TData data)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // The adapter supplies the span of a single message, which decides where it lands in
            // the page list.
            var dataStartTime = dataAdapter.DataStartTime(data);
            var dataEndTime = dataAdapter.DataEndTime(data);

            // create is used only when the cache is empty or nothing overlaps. merge returns the
            // page or pages that replace the page it is given.
            Add(dataStartTime, dataEndTime,
                create: () => CachePage<TData>.OfData(data, dataStartTime, dataEndTime),
                merge: page => page.AddData(data, dataAdapter));
        }

        public void AddChunk(Chunk chunk)
        {
            if (chunk == null)
                throw new ArgumentNullException(nameof(chunk));

            // A chunk's span comes from the chunk itself, without unpacking its data.
            var chunkStartTime = chunk.StartTime;
            var chunkEndTime = chunk.EndTime;

            Add(chunkStartTime, chunkEndTime,
                create: () => CachePage<TData>.OfChunk(chunk),
                merge: page => page.AddChunk(chunk, dataAdapter));
        }

        /// <summary>
        /// Holds the lock for the whole update, so a reader never sees a half-spliced list. Each
        /// call replaces the overlapped pages with whatever merge or create returns and then widens
        /// the cache bounds.
        /// </summary>
        private void Add(long startTime, long endTime, Func<CachePage<TData>> create, Func<CachePage<TData>, IList<CachePage<TData>>> merge)
        {
            lock (pages)
            {
                if (pages.Count == 0)
                {
                    // First page: the bounds are taken straight from the incoming span.
                    pages.Add(create());

                    cacheStartTime = startTime;
                    cacheEndTime = endTime;

                    return;
                }

                var pagesCount = pages.Count;
                var lastPage = pages[pagesCount - 1];

                // Fast path for data that starts after the last page's start: it merges into the
                // last page and skips the search. The cache end only moves forward when the end
                // time is later than the previous end.
                if (lastPage.StartTime < startTime)
                {
                    // merge may split the result into several pages. The first one replaces the
                    // last page and the rest are appended after it, which keeps the list in order.
                    var newLastPages =  merge.Invoke(lastPage);

                    pages[pagesCount - 1] = newLastPages[0];

                    if (newLastPages.Count > 1)
                        pages.AddRange(newLastPages.Skip(1));

                    cacheEndTime = Math.Max(cacheEndTime, endTime);

                    return;
                }

                // From here startTime is at or before the last page's start. An exact hit selects
                // that page. A miss gives the complement of the insertion point, and minus one
                // picks the last page starting before startTime, or -1 if startTime precedes every
                // page.
                var binaryMidIndex = BinarySearch(pages, startTime);
                var binaryLowIndex = binaryMidIndex >= 0 ? binaryMidIndex : ~binaryMidIndex - 1;
                var binaryHighIndex = binaryLowIndex + 1;

                // Extends the selection over each following page whose start is at or before
                // endTime. Example: pages start at 0, 100 and 200, and new data spans 150..250.
                // The search returns ~2, so low is 1 and high is 2. The page at 200 qualifies, so
                // high becomes 3 and two pages are selected.
                while ((binaryHighIndex < pages.Count) && (endTime >= pages[binaryHighIndex].StartTime))
                    binaryHighIndex++;

                // Clamping to 0 when the data starts before all pages means a span ending before
                // the first page selects nothing. Example: pages at 100 and 200 with data 10..50
                // give low -1 and high 0. The count is then 0, so a new page is created and
                // inserted at index 0.
                if (binaryLowIndex == -1)
                    binaryLowIndex = 0;

                var selectedCount = binaryHighIndex - binaryLowIndex;

                IList<CachePage<TData>> addPages;
                switch (selectedCount)
                {
                    // This count is only reachable through that clamp. With low at 0 or above,
                    // high starts at low + 1.
                    case 0:
                        addPages = new[] {create()};
                        break;
                    case 1:
                        addPages = merge.Invoke(pages[binaryLowIndex]);
                        break;
                    default:
                        // Several pages are overlapped. Each is unpacked to its messages, and the
                        // messages are concatenated in page order. They are wrapped as one page
                        // from the first page's start to the last page's end, and the new data is
                        // merged into it.
                        var pagesData = new List<IList<TData>>();

                        for (var i = binaryLowIndex; i < binaryHighIndex; i++)
                            pagesData.Add(pages[i].AsData(dataAdapter));

                        var allData = new List<TData>(pagesData.Sum(m => m.Count));

                        foreach (var data in pagesData)
                            allData.AddRange(data);

                        addPages = merge.Invoke(CachePage<TData>.OfData(allData, pages[binaryLowIndex].StartTime, pages[binaryHighIndex - 1].EndTime));
                        break;
                }

                // Splices the result over the selected range. The first min(result, selected)
                // slots are overwritten, then surplus selected pages are removed or extra result
                // pages inserted. Example: 3 selected and 2 returned means two overwrites and one
                // removal at low + 2.
                for (var i = 0; i < Math.Min(addPages.Count, selectedCount); i++)
                    pages[binaryLowIndex + i] = addPages[i];

                if (addPages.Count < selectedCount)
                    pages.RemoveRange(binaryLowIndex + addPages.Count, selectedCount - addPages.Count);
                else if (addPages.Count > selectedCount)
                    pages.InsertRange(binaryLowIndex + selectedCount, addPages.Skip(selectedCount));

                // The bounds come from the list's outer pages after the splice. Min and max keep
                // them from ever narrowing.
                cacheStartTime = Math.Min(cacheStartTime, pages[0].StartTime);
                cacheEndTime = Math.Max(cacheEndTime, pages[pages.Count - 1].EndTime);
            }
        }

        /// <summary>
        /// Is an iterator, so nothing runs, lock included, until the first MoveNext. References to
        /// the selected pages are copied under the lock, and mounting happens after it is released,
        /// so adds are not blocked while the caller consumes pages.
        /// </summary>
        public IEnumerable<TPage> ReadPages(ReadDirection pagingDirection, long? startTime, long? endTime)
        {
            List<CachePage<TData>> selectedPages;

            lock (pages)
            {
                var allPages = pages;

                if (allPages.Count == 0)
                    yield break;

                // With neither bound given, every page is taken.
                if ((!startTime.HasValue) && !endTime.HasValue)
                {
                    selectedPages = new List<CachePage<TData>>(allPages);
                }
                else
                {
                    var pagesCount = pages.Count;
                    var firstPage = pages[0];
                    var lastPage = pages[pagesCount - 1];
                    var firstStartTime = firstPage.StartTime;
                    // capacity, the first page's span plus one, only sizes the result list.
                    // Example: first page 0..999 gives 1000, and a window 0..4999 gives ceil(4999
                    // / 1000) = 5. Math.Max keeps the size at 0 when endTime is before startTime.
                    var capacity = firstPage.EndTime - firstStartTime + 1;

                    // An open end defaults to the cache's first start or last end.
                    var time0 = startTime ?? firstPage.StartTime;
                    var time1 = endTime ?? lastPage.EndTime;

                    // A window entirely before or after the cache yields no pages.
                    if ((time0 > lastPage.EndTime) || (time1 < firstPage.StartTime))
                        yield break;

                    var pagesCount2 = (int) Math.Ceiling(1.0 * (time1 - time0) / capacity);
                    selectedPages = new List<CachePage<TData>>(Math.Max(0, pagesCount2));

                    foreach (var page in allPages)
                    {
                        // select pages with overlapping times
                        if (time0 <= page.EndTime && time1 >= page.StartTime)
                        {
                            selectedPages.Add(page);
                        }
                    }
                }
            }

            // return pages in desired order
            if (pagingDirection == ReadDirection.Forward)
            {
                for (var i = 0; i < selectedPages.Count; i++)
                    yield return MountCachePage(selectedPages[i]);
            }
            else
            {
                // Backward reads return the same selection, last page first.
                for (var i = selectedPages.Count - 1; i >= 0; i--)
                    yield return MountCachePage(selectedPages[i]);
            }
        }

        /// <summary>
        /// Searches the sorted page start times. It returns the index of a page whose start equals
        /// time, or the bitwise complement of the first index whose start is greater. That index
        /// equals Count when time is past every start.
        /// </summary>
        private static int BinarySearch(List<CachePage<TData>> pages, long time)
        {
            var low = 0;
            var high = pages.Count - 1;

            while (low <= high)
            {
                var mid = low + ((high - low) / 2);
                var midVal = pages[mid].StartTime;

                if (midVal < time)
                    low = mid + 1;
                else if (midVal > time)
                    high = mid - 1;
                else
                    return mid;
            }

            return ~low;
        }

        #region TimestampedData

        /// <summary>
        /// Mounted pages here keep their data packed until Read is called.
        /// </summary>
        private sealed class TimestampedDataCache : DataCache<TimestampedData, IMountedDataPage>
        {
            private readonly int sampleSize;

            public TimestampedDataCache(int sampleSize) : base(CacheDataAdapters.TimestampedData)
            {
                this.sampleSize = sampleSize;
            }

            protected override IMountedDataPage MountCachePage(CachePage<TimestampedData> cachePage)
            {
                return new TimestampedDataPage(cachePage, sampleSize);
            }

            #region nested types

            private sealed class TimestampedDataPage : IMountedDataPage
            {
                private readonly CachePage<TimestampedData> cachePage;

                public TimestampedDataPage(CachePage<TimestampedData> cachePage, int sampleSize)
                {
                    this.cachePage = cachePage;
                    SampleSize = sampleSize;
                }

                public TimeRange TimeRange => new(cachePage.StartTime, cachePage.EndTime);

                public int SampleSize { get; }

                public IMountedDataPageReader Read(ReadDirection direction)
                {
                    // Unpacks the page's data on every Read and returns a new reader positioned
                    // before the first item in the chosen direction.
                    return new TimestampedDataPageReader(cachePage.AsData(CacheDataAdapters.TimestampedData), direction);
                }
            }

            #endregion
        }

        #endregion

        #region PeriodicData

        private sealed class PeriodicDataCache : DataCache<PeriodicData, IMountedDataPage>
        {
            private readonly int sampleSize;

            public PeriodicDataCache(int sampleSize) : base(CacheDataAdapters.PeriodicData)
            {
                this.sampleSize = sampleSize;
            }

            protected override IMountedDataPage MountCachePage(CachePage<PeriodicData> cachePage)
            {
                return new PeriodicDataPage(cachePage, sampleSize);
            }

            #region nested types

            private sealed class PeriodicDataPage : IMountedDataPage
            {
                private readonly CachePage<PeriodicData> cachePage;

                public PeriodicDataPage(CachePage<PeriodicData> cachePage, int sampleSize)
                {
                    this.cachePage = cachePage;
                    SampleSize = sampleSize;
                }

                public TimeRange TimeRange => new(cachePage.StartTime, cachePage.EndTime);

                public int SampleSize { get; }

                public IMountedDataPageReader Read(ReadDirection direction)
                {
                    return new PeriodicDataPageReader(cachePage.AsData(CacheDataAdapters.PeriodicData), direction);
                }
            }

            #endregion
        }

        #endregion

        #region RowData

        /// <summary>
        /// bufferOffset and sampleSize are handed to each reader, which copies sampleSize bytes
        /// from bufferOffset in every row.
        /// </summary>
        private sealed class RowDataCache : DataCache<RowData, IMountedDataPage>
        {
            private readonly int bufferOffset;
            private readonly int sampleSize;

            public RowDataCache(int bufferOffset, int sampleSize) : base(CacheDataAdapters.RowData)
            {
                this.bufferOffset = bufferOffset;
                this.sampleSize = sampleSize;
            }

            protected override IMountedDataPage MountCachePage(CachePage<RowData> cachePage)
            {
                return new RowDataPage(cachePage, bufferOffset, sampleSize);
            }

            #region nested types

            private sealed class RowDataPage : IMountedDataPage
            {
                private readonly CachePage<RowData> cachePage;
                private readonly int bufferOffset;

                public RowDataPage(CachePage<RowData> cachePage, int bufferOffset, int sampleSize)
                {
                    this.cachePage = cachePage;
                    this.bufferOffset = bufferOffset;
                    SampleSize = sampleSize;
                }

                public TimeRange TimeRange => new(cachePage.StartTime, cachePage.EndTime);

                public int SampleSize { get; }

                public IMountedDataPageReader Read(ReadDirection direction)
                {
                    return new RowDataPageReader(bufferOffset, SampleSize, cachePage.AsData(CacheDataAdapters.RowData), direction);
                }
            }

            #endregion
        }

        #endregion

        #region EventsData

        /// <summary>
        /// Unlike the sample caches, events carry no sample size. Their page data is unpacked when
        /// the page is mounted, not when it is read.
        /// </summary>
        private sealed class EventsCache : DataCache<Event, IMountedEventsPage>
        {
            public EventsCache() : base(CacheDataAdapters.Events)
            {
            }

            protected override IMountedEventsPage MountCachePage(CachePage<Event> cachePage)
            {
                return new EventsPage(cachePage.AsData(CacheDataAdapters.Events), cachePage.StartTime, cachePage.EndTime);
            }

            #region nested types

            private sealed class EventsPage : IMountedEventsPage
            {
                private readonly IList<Event> rtaEvents;
                private readonly long pageStartTime;
                private readonly long pageEndTime;

                public EventsPage(IList<Event> events, long startTime, long endTime)
                {
                    rtaEvents = events;
                    pageStartTime = startTime;
                    pageEndTime = endTime;
                }

                public TimeRange TimeRange => new(pageStartTime, pageEndTime);

                public int Count => rtaEvents.Count;

                /// <summary>
                /// Adds the page's events whose timestamp lies in the inclusive window, converted
                /// to domain events, and returns how many were added. An open bound falls back to
                /// the page's own start or end. Example: a page 100..200 with endTime 150 copies
                /// events at 100 through 150.
                /// </summary>
                public int CopyTo(ICollection<Domain.Event> domainEvents, long? startTime, long? endTime)
                {
                    var actualStartTime = startTime ?? pageStartTime;
                    var actualEndTime = endTime ?? pageEndTime;

                    var copiedCount = 0;

                    foreach (var e in rtaEvents)
                    {
                        var timestamp = e.Timestamp;

                        if (timestamp < actualStartTime || timestamp > actualEndTime)
                            continue;

                        domainEvents.Add(e.ToDomain());
                        copiedCount++;
                    }

                    return copiedCount;
                }
            }
            #endregion
        }
        #endregion
    }
}
