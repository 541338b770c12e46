/*
 * Pools arrays of a value type so they can be reused instead of reallocated, sorting them by byte
 * size into three caches: arrays of up to two elements, other arrays below the large-object
 * threshold, and large-object-heap arrays kept in a length-sorted list. Release decides where a
 * returned array goes, after checking the per-item cap and the shared byte budget held by the
 * memory manager, and Rent takes from the matching cache or allocates a new array. Each array
 * added to or taken from a cache updates that budget. A timer trims near-duplicate large arrays
 * and asks for a LOH compaction when it drops any.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Publish;
using PRIDETIX.SqlRace.Domain.Interfaces;
using System.Collections.Concurrent;
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.InteropServices;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Publish
{
	internal class GenericObjectPool<T> : IGenericObjectPool<T> where T : struct
	{
		/// <summary>
		/// Per-array byte cap of 5,242,880; larger arrays are not cached.
		/// </summary>
		internal const int MaxAllowedSizeCacheItem = 5 * 1024 * 1024;
		/// <summary>
		/// 84,000 bytes, kept below the runtime's 85,000-byte large-object limit; for doubles (8
		/// bytes) an array of 10,501 elements (84,008 bytes) counts as large while 10,500 elements
		/// does not.
		/// </summary>
		private const int LohObjectSizeThreshold = 85000 - 1000;
		private const int NextSampleCache = 2;
		/// <summary>
		/// Byte size above which the trimmer considers removing large arrays; it stops at the first
		/// array at or below it.
		/// </summary>
		private const int LohCuttingLimit = 700000;
		private const int LohTrimmerInterval = 10000;
		private readonly bool canRentFromNormalHeap;
		private readonly System.Timers.Timer lohCacheTrimmerTimer;
		private readonly ILohCompactRequester lohCompactRequester;
		private readonly object lohCacheLocker = new object();
		private readonly IObjectPoolMemoryManager objectPoolMemoryManager;
		internal readonly ConcurrentQueue<T[]> ReleasedItems;
		/// <summary>
		/// Keyed by array length; the comparer never reports equality, so several arrays of the
		/// same length can be stored side by side.
		/// </summary>
		internal readonly SortedList<long, T[]> ReleasedLohItems;
		internal readonly ConcurrentQueue<T[]> ReleasedSmallItems;
		private readonly int typeSize;

		public GenericObjectPool(IObjectPoolMemoryManager objectPoolMemoryManager, ILohCompactRequester lohCompactRequester, bool canRentFromNormalHeap)
		{
			this.objectPoolMemoryManager = objectPoolMemoryManager;
			this.lohCompactRequester = lohCompactRequester;
			this.canRentFromNormalHeap = canRentFromNormalHeap;

			// Enums are sized by their underlying integral type.
			var t = typeof(T).IsEnum ? Enum.GetUnderlyingType(typeof(T)) : typeof(T);
			typeSize = Marshal.SizeOf(t);

			// Configure LOH Cache cleaner
			lohCacheTrimmerTimer = new System.Timers.Timer { Interval = LohTrimmerInterval };
			// System.Timers.Timer repeats by default, so once started the trimmer runs every 10
			// seconds on a thread-pool thread, hence the lock it shares with Release and Rent.
			lohCacheTrimmerTimer.Elapsed += CacheTrimmerTimerElapsed;

			// Initialize normal heap caches
			ReleasedItems = new ConcurrentQueue<T[]>();
			ReleasedSmallItems = new ConcurrentQueue<T[]>();

			// Initialize the LOH cache.
			ReleasedLohItems = new SortedList<long, T[]>(new DuplicateKeyComparer<long>());
		}

		public int Count()
		{
			return ReleasedItems.Count + ReleasedLohItems.Count + ReleasedSmallItems.Count;
		}

		public int LohCount()
		{
			return ReleasedLohItems.Count;
		}

		public void Release(T[] item)
		{
			if (item == null)
			{
				return;
			}

			var itemSize = typeSize * item.Length;
			var isLohObject = itemSize > LohObjectSizeThreshold;
			if (itemSize > MaxAllowedSizeCacheItem)
			{
				// A large array that is not cached is left to the collector, so a LOH compaction
				// is requested.
				if (isLohObject) lohCompactRequester.RequestLohCompact();
				return;
			}

			if (objectPoolMemoryManager.IsCacheFull(itemSize))
			{
				if (isLohObject) lohCompactRequester.RequestLohCompact();

				return;
			}

			if (isLohObject )
			{
				lock (lohCacheLocker)
				{
					// The sorted list is not thread-safe, so inserts, lookups and removals all
					// take lohCacheLocker.
					ReleasedLohItems.Add(item.Length, item);
					objectPoolMemoryManager.AddElement(itemSize);
				}

				// The trimmer is started once large arrays exist in the cache.
				if (!lohCacheTrimmerTimer.Enabled)
				{
					lohCacheTrimmerTimer.Start();
				}

				return;
			}

			// Without normal-heap pooling, arrays below the large-object threshold are not kept.
			if (!canRentFromNormalHeap)
			{
				return;
			}

			if (item.Length <= NextSampleCache)
			{
				ReleasedSmallItems.Enqueue(item);
				objectPoolMemoryManager.AddElement(itemSize);
				return;
			}

			ReleasedItems.Enqueue(item);
			objectPoolMemoryManager.AddElement(itemSize);
		}

		public T[] Rent(int maxLength)
		{
			var maxItemSize = typeSize * maxLength;
			T[] item = null;

			if (maxItemSize > LohObjectSizeThreshold)
			{
				var index = -1;
				lock (lohCacheLocker)
				{
					// Looks for a cached array whose length is at least maxLength, getting -1 when
					// none fits; the array taken may be longer than requested.
					index = ReleasedLohItems.FindFirstIndexGreaterThanOrEqualTo(maxLength);
					if (index != -1)
					{
						item = ReleasedLohItems.Values[index];
						ReleasedLohItems.RemoveAt(index);
					}
				}

				if (index == -1)
				{
					item = new T[maxLength];
				}
				else
				{
					// The budget is reduced by the actual length of the array taken, not by the
					// requested length.
					objectPoolMemoryManager.RemoveElement((item.Length * typeSize));
				}

				return item;
			}

			if (canRentFromNormalHeap)
			{
				if (maxLength <= NextSampleCache)
				{
					if (ReleasedSmallItems.TryDequeue(out item))
					{
						// Small arrays are accounted as NextSampleCache elements; fresh small
						// arrays are allocated with two elements even when maxLength is 1.
						objectPoolMemoryManager.RemoveElement((NextSampleCache * typeSize));
					}
					else
					{
						item = new T[NextSampleCache];
					}
				}
				else
				{
					// Takes any queued array whatever its length; if it is too short it is
					// discarded and a new one allocated, its bytes having already been removed
					// from the budget.
					if (ReleasedItems.TryDequeue(out item))
					{
						objectPoolMemoryManager.RemoveElement((item.Length * typeSize));

						if (item.Length < maxLength)
						{
							item = new T[maxLength];
						}
					}
					else
					{
						item = new T[maxLength];
					}
				}
			}
			else
			{
				return new T[maxLength];
			}
			
			return item;
		}

		/// <summary>
		/// Walks the large arrays from longest down, stopping at the first one of 700,000 bytes or
		/// less; an array is removed when it is less than 15% bigger than the next shorter one,
		/// e.g. 800,000 against 720,000 bytes differs by 80,000, under 120,000, so the 800,000-byte
		/// array goes.
		/// </summary>
		private void CacheTrimmerTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			bool doLohCompact = false;
			lock (lohCacheLocker)
			{
				for (int i = ReleasedLohItems.Count - 1; i >= 1; i--)
				{
					var actualItemSize = ReleasedLohItems.Values[i].Length * typeSize;
					var previousItemSize = ReleasedLohItems.Values[i - 1].Length * typeSize;

					if (actualItemSize <= LohCuttingLimit)
					{
						break;
					}

					var sizeDifferencePercentage = (actualItemSize - previousItemSize);
					if (sizeDifferencePercentage < (actualItemSize * 0.15))
					{
						ReleasedLohItems.RemoveAt(i);
						objectPoolMemoryManager.RemoveElement(actualItemSize);
						doLohCompact = true;
					}
				}
			}

			if (doLohCompact)
			{
				lohCompactRequester.RequestLohCompact();
			}
		}
	}
}
