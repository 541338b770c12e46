/*
 * Manages in-memory storage slots for session parts. It gets slot memory from the allocator,
 * tracks live slots in a selector, writes their data to per-session channel data repositories and
 * gives the memory back to the allocator. A long-running task started in the constructor serves
 * queued flush requests first. It frees memory about every 100 ms and flushes slots held too long
 * about every 60 s. Callers can also flush and release a session directly on their own thread.
 * Repositories are kept per session context key under one lock, and all flushes are serialized by
 * another lock because they share one set of persistence buffers.
 */
using Autofac.Features.OwnedInstances;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Common.Performance;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
	internal sealed class MemoryManager: IMemoryManager
	{
		private readonly CacheSettings cacheSettings;
		private readonly ISlotMemoryCounters counters;
		private readonly IEventAggregator eventAggregator;
		private readonly object flushingLock = new object();
		/// <summary>
		/// Filled by FlushAndRetainSessionData on caller threads and drained only by the background
		/// task, which completes each request's task.
		/// </summary>
		private readonly ConcurrentQueue<FlushRequest> flushRequests = new ConcurrentQueue<FlushRequest>();
		private readonly Task flushTask;
		private readonly PersistenceBuffers persistenceBuffers = new PersistenceBuffers();
		/// <summary>
		/// Maps each session context key to its session and owned repository; every access here
		/// takes registeredSessionLock.
		/// </summary>
		private readonly Dictionary<string, SessionChannelDataStreamRepositoryContext> registeredSessions;
		private readonly object registeredSessionLock = new object();
		private readonly ISlotAllocator slotAllocator;
		private readonly CombinedSlotSelector slotSelector;
		private readonly ISqlRaceStopwatch stopwatch;

		/// <summary>
		/// Not readonly: the internal constructor overwrites both intervals after the background
		/// task has started, and the loop rereads them on every pass, so new values apply from the
		/// next pass.
		/// </summary>
		private int BackgroundFreeingIntervalMilliseconds = 100;
		private int BackgroundFlushingIntervalMilliseconds = 60000;
		private bool disposed;
		private const long BytesInMegaByte = 1000000;
		private CancellationTokenSource slotTaskCancellationTokenSource = new CancellationTokenSource();

		/// <summary>
		/// Counts calls to FreeFlushedSlots, which runs only on the background task; every tenth
		/// call also frees stale flushed slots.
		/// </summary>
		private ushort timerTicks;

		public MemoryManager(ISlotAllocator slotAllocator, IEventAggregator eventAggregator, ISlotMemoryCounters memoryCounters, CacheSettings cacheSettings)
		{
			stopwatch = new SqlRaceStopwatchTimer();
			registeredSessions = new Dictionary<string, SessionChannelDataStreamRepositoryContext>(10);
			slotSelector = new CombinedSlotSelector();
			this.slotAllocator = slotAllocator;
			this.eventAggregator = eventAggregator;
			counters = memoryCounters;
			this.cacheSettings = cacheSettings;

			// subscribe to changes in cache size
			eventAggregator.GetEvent<CacheSettingsChangedEvent>().Subscribe(ConfigureCache);

			// start background task to flush and free memory slots
			var token = slotTaskCancellationTokenSource.Token;
			flushTask = Task.Factory.StartNew(() =>
			{
				// Both timestamps start at construction, so the first free comes after about one
				// freeing interval and the first timed flush after about one flushing interval,
				// not at once.
				var lastFreeSlotsDateTime = DateTime.Now;
				var lastFlushSlotsDateTime = DateTime.Now;
				while (!token.IsCancellationRequested)
				{
					try
					{
						// always process specific user requests as soon as possible
						while (flushRequests.TryDequeue(out var request))
							ProcessFlushRequest(request);

						// free unused slots
						if ((DateTime.Now - lastFreeSlotsDateTime).TotalMilliseconds > BackgroundFreeingIntervalMilliseconds)
						{
							FreeFlushedSlots();
							lastFreeSlotsDateTime = DateTime.Now;
						}

						// flush old slots to cache
						if ((DateTime.Now - lastFlushSlotsDateTime).TotalMilliseconds > BackgroundFlushingIntervalMilliseconds)
						{
							FlushSlotsAsRequired();
							lastFlushSlotsDateTime = DateTime.Now;
						}

						// Waiting on the token's handle rather than sleeping lets the Cancel in
						// Dispose wake the loop at once; otherwise the queue is rechecked after at
						// most one freeing interval.
						token.WaitHandle.WaitOne(BackgroundFreeingIntervalMilliseconds);
					}
					catch (Exception ex)
					{
						// The exception is logged and the loop goes on to its next pass unless
						// cancellation was requested.
						Log.Error(ex, "Unhandled exception in MemoryManager flushing task, no more data will be written.");
					}
				}
			}, token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		internal MemoryManager(ISlotAllocator slotAllocator, IEventAggregator eventAggregator, ISlotMemoryCounters memoryCounters, CacheSettings cacheSettings, int backgroundFreeingIntervalMilliseconds, int backgroundFlushingIntervalMilliseconds) : this(slotAllocator, eventAggregator, memoryCounters, cacheSettings)
		{
			BackgroundFreeingIntervalMilliseconds = backgroundFreeingIntervalMilliseconds;
			BackgroundFlushingIntervalMilliseconds = backgroundFlushingIntervalMilliseconds;
		}

		public long DefaultRowDataSlotTimeRange => 60_000_000_000;

		public long DefaultSlotTimeRange => 10_000_000_000;

		public int MaximumSlotSize => slotAllocator.MaximumSlotSize;

		public int MinimumSampleCapacity => 1000;

		public int PartExpiryInMilliseconds => slotAllocator.PartExpiryInMilliSeconds;

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The part gets its slot reference before it is added to the selector.
		/// </summary>
		public void AssignStorageForPart(IPartBase part)
		{
			ConfigureSlot(part);
			AddSlotToSelector(part);
		}


		public void ClearSlotsForParts(ISessionContext sessionContext, IEnumerable<IPartBase> parts)
		{
			// The removed slots are released without being flushed, unlike in
			// FlushAndReleaseSessionData.
			var slotsToRelease = slotSelector.RemoveSlotsForSession(sessionContext, parts);
			ReleaseSlots(slotsToRelease);
			counters.SlotCount.SetValue(slotSelector.Count);
		}

		public void ClearSlotsForSession(ISessionContext sessionContext)
		{
			var slotsToRelease = slotSelector.RemoveSlotsForSession(sessionContext);
			ReleaseSlots(slotsToRelease);
			counters.SlotCount.SetValue(slotSelector.Count);
		}

		public void EndSession(ISessionContext sessionContext)
		{
			// Disposes and unregisters the session's repository, then has the allocator release
			// the session key; slots still in the selector are not touched here.
			Log.Info(sessionContext.SessionKey, "Memory manager EndSession {0}.", sessionContext.SessionKey);
			UnregisterDatastreamRepository(sessionContext);
			slotAllocator.ReleaseSession(sessionContext.SessionKey);
		}

		public void FlushAndReleaseSessionData(ISessionContext sessionContext)
		{
			Log.Debug(sessionContext.SessionKey, "Memory manager FlushAndReleaseSessionData {0}", sessionContext.SessionKey);
			
			var slotsToRelease = slotSelector.SelectAndRemoveSlotsForSession(sessionContext).ToList();

			// Runs on the caller's thread: all the session's slots leave the selector, only those
			// with unflushed data are written, then all are released. Example: five slots, two
			// unflushed, gives flushed 2, released 5.
			var slotsToFlush = slotsToRelease.Where(x => x.HasUnflushedData()).ToList();

			var flushed = FlushSlots(slotsToFlush);

			ReleaseSlots(slotsToRelease);

			var released = slotsToRelease.Count;
			Log.Debug(sessionContext.SessionKey, "Memory manager FlushAndReleaseSessionData for {0}: flushed {1}, released {2}", sessionContext.SessionKey, flushed, released);
		}

		public Task FlushAndRetainSessionData(ISessionContext sessionContext)
		{
			// Only queues the request and leaves the slots in memory; the returned task completes
			// once the background task has processed it, even if the flush failed.
			var flushRequest = new FlushRequest(sessionContext);
			flushRequests.Enqueue(flushRequest);
			return flushRequest.Task;
		}

		public void PopulatePartFromStorage(IPartBase part)
		{
			var repository = GetChannelDataStreamRepository(part.SessionContext);
			// With no registered repository the part gets no storage and stays out of the
			// selector.
			if (repository == null)
				return;

			// The slot is configured first so the repository has storage to fill.
			ConfigureSlot(part);
			repository.PopulateSlot(part);
			AddSlotToSelector(part);
			counters.SlotsRepopulatedCount.Increment();
		}

		public void PopulatePartsFromStorage(ISessionContext sessionContext, IReadOnlyList<IPartBase> parts)
		{
			parts.ForEach(ConfigureSlot);
			var repository = GetChannelDataStreamRepository(sessionContext);

			if (repository == null)
				return;

			repository.PopulateSlots(parts);
			AddSlotsToSelector(sessionContext, parts);
		}

		public void RegisterDatastreamRepository(Session session, Owned<IChannelDataStreamRepository> repository)
		{
			lock (registeredSessionLock)
			{
				var sessionKey = session.SessionContext.GetContextKey();
				// Registering again under the same key disposes the previous owned repository and
				// reuses the existing context entry.
				if (registeredSessions.TryGetValue(sessionKey, out var repositoryContext))
				{
					repositoryContext.DataStreamRepository.SafeDispose();
					repositoryContext.Session = session;
					repositoryContext.DataStreamRepository = repository;
				}
				else
				{
					repositoryContext = new SessionChannelDataStreamRepositoryContext { Session = session, DataStreamRepository = repository };
					registeredSessions[sessionKey] = repositoryContext;
				}

				Log.Debug(session.Key, "RegisterDatastreamRepository for session {0}", session.Key);
			}
		}

		public void SetCapacityOfCache(int cacheSize)
		{
			slotAllocator.SetCapacity(cacheSize);
		}

		private void AddSlotsToSelector(ISessionContext sessionContext, IEnumerable<IPartBase> slots)
		{
			slotSelector.AddSlots(sessionContext, slots);
			counters.SlotCount.SetValue(slotSelector.Count);
		}

		private void AddSlotToSelector(IPartBase part)
		{
			slotSelector.AddSlot(part);
			counters.SlotCount.SetValue(slotSelector.Count);
		}

		private void ConfigureCache(CacheSettings settings)
		{
			Log.Info("Configuring cache: {0}", settings);
			slotAllocator.ConfigureCache(settings);
		}

		private void ConfigureSlot(IPartBase part)
		{
			// Asks the allocator for a slot of the part's required size and type for its session,
			// then stamps the current time as last used and attaches the slot reference.
			var slotReference = slotAllocator.GetSlot(part.SessionContext.SessionKey, part.StorageSizeRequired, part.SlotType, part.CreateStorage);
			part.UpdateLastUsed(SystemTime.CurrentTimeInMilliseconds);
			part.ConfigureStorage(slotReference);
		}

		private void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls do nothing.
			if (disposed)
				return;
			disposed = true;

			if (disposing)
			{
				slotTaskCancellationTokenSource?.Cancel();
				slotTaskCancellationTokenSource?.SafeDispose();
				slotTaskCancellationTokenSource = null;
				// Waiting for the loop to finish means no background flush or free is running
				// while the repositories, buffers, allocator and selector are disposed below.
				flushTask?.Wait();
				eventAggregator.GetEvent<CacheSettingsChangedEvent>().Unsubscribe(ConfigureCache);

				lock (registeredSessionLock)
				{
					foreach (var repositoryContext in registeredSessions)
					{
						repositoryContext.Value.Session = null;
						repositoryContext.Value.DataStreamRepository.SafeDispose();
					}

					registeredSessions.Clear();
				}

				persistenceBuffers.SafeDispose();
				slotAllocator.SafeDispose();
				slotSelector.SafeDispose();
			}
		}

		private void FlushSessionTimestamps(ISessionContext sessionContext)
		{
			var session = GetRegisteredSession(sessionContext);
			session?.FlushSessionTimestamps();
		}

		private int FlushSlots(IList<IPartBase> slots)
		{
			if (slots.Count == 0)
				return 0;

			MetricEventLogger.LogMetricEvent("Memory Manager", "Flush Slots", EventPriorityType.Medium);

			// Flushes from the background task and from FlushAndReleaseSessionData run one at a
			// time here because all of them write through the single shared persistenceBuffers.
			lock (flushingLock)
			{
				var totalBytes = slots.SumAllocatedStorage();

				// Slots holding no allocated storage return 0 without writing or touching the
				// counters.
				if (totalBytes == 0)
					return 0;

				counters.SlotFlushingCount.Increment();

				var result = stopwatch.Time();
				using (result)
				{
					// Slots are grouped by session context so each session's timestamps are
					// flushed before its slot data goes to that session's repository.
					foreach (var slotsForSession in slots.GroupBy(item => item.SessionContext))
					{
						Log.Debug(slotsForSession.Key.SessionKey, "Flushing slots for session {0}", slotsForSession.Key.SessionKey);

						FlushSessionTimestamps(slotsForSession.Key);
						FlushSlotsForSession(slotsForSession);
					}
				}

				Log.Debug("MemoryManager flushing completed {0} slots ({1} MB)  in {2} ms ({3} MB/s)", slots.Count, ToMegaBytes(totalBytes), result.Elapsed, totalBytes / 1048576.0 / (result.Elapsed / 1000.0));

				counters.SlotsFlushed.IncrementBy(slots.Count);
				counters.SlotDataFlushed.IncrementBy(totalBytes);

				return slots.Count;
			}
		}

		private double ToMegaBytes(long bytes) => bytes / 1_000_000.0;
		private int FlushSlotsAsRequired()
		{
			try
			{
				counters.SystemTime.SetValue(SystemTime.Ticks);
				// Picks slots that have been in memory longer than the configured maximum,
				// measured against the current millisecond time.
				var slots = slotSelector.SelectSlotsReadyForFlushing(cacheSettings.MaximumTimeInMemoryBeforeFlushingInSeconds, SystemTime.CurrentTimeInMilliseconds);
				Log.Info($"FlushSlotsAsRequired - slots flushed {slots.Count}");
				return FlushSlots(slots);
			}
			catch (Exception exception)
			{
				Log.Error(exception, "Error flushing slots");
				return 0;
			}
		}

		private void FlushSlotsForSession(IGrouping<ISessionContext, IPartBase> slotsForSession)
		{
			var repository = GetChannelDataStreamRepository(slotsForSession.Key);

			if (repository != null)
			{
				// Slots are written ordered by Id, then StartTime, and marked flushed only after
				// WriteSlots returns; with no registered repository they stay unflushed.
				var orderedSlots = slotsForSession.OrderBy(x => x.Id).ThenBy(x => x.StartTime).ToList();
				repository.WriteSlots(orderedSlots, persistenceBuffers);
				orderedSlots.ForEach(p => p.MarkAsFlushed());
			}
		}

		private void FreeFlushedSlots()
		{
			try
			{
				var currentTicks = SystemTime.Ticks;
				counters.SystemTime.SetValue(currentTicks);

				// Asks the allocator how much memory must be given back; at zero or below, only
				// the periodic stale-slot pass can run.
				var memorySizeToFree = slotAllocator.GetMemorySizeToFree();
				if (memorySizeToFree > 0)
				{
					Log.Info($"FreeFlushedSlots - Memory Size To Free {ToMegaBytes(memorySizeToFree)} MB");

					var freeableSlots = slotSelector.SelectAndRemoveSlotsThatCanBeFreedBySize(memorySizeToFree);
					// Only slots not already in storage add to actualFreedSize.
					var actualFreedSize = ReleaseSlots(freeableSlots);

					Log.Info($"FreeFlushedSlots - Actual amount Freed {ToMegaBytes(actualFreedSize)} MB");

					// memory capacity hasn't been reduced enough - flush immediately
					if (actualFreedSize < memorySizeToFree)
					{
						// Example: the allocator asks for 50 MB and releasing flushed slots frees
						// 30 MB, so slots totalling about 20 MB are picked, written out, then
						// released.
						var additionalSpaceToFree = memorySizeToFree - actualFreedSize;
						Log.Info($"Not enough memory freed. Flushing {ToMegaBytes(additionalSpaceToFree)} MB immediately.  Consider increasing your cache size.");
						var flushableSlots = slotSelector.SelectAndRemoveSlotsThatCanBeFlushedBySize(additionalSpaceToFree);
						FlushSlots(flushableSlots);
						ReleaseSlots(flushableSlots);
					}
				}

				timerTicks++;
				// free fixed intervals
				if (timerTicks % 10 == 0)
				{
					var currentMilliTime = SystemTime.CurrentTimeInMilliseconds;
					// Example: with MaximumTimeInMemoryBeforeFreeingInSeconds = 300, flushed slots
					// older than now minus 300000 ms are removed and released.
					var releaseThreshold = SystemTime.CurrentTimeInMilliseconds - cacheSettings.MaximumTimeInMemoryBeforeFreeingInSeconds * 1000;
					var slotsToRelease = slotSelector.SelectAndRemoveFlushedSlotsStalerThan(releaseThreshold);
					ReleaseSlots(slotsToRelease);
				}
			}
			catch (Exception exception)
			{
				Log.Warn(exception, "Exception in FreeFlushedSlots: {0}", exception.Message);
			}
		}
		
		private IChannelDataStreamRepository GetChannelDataStreamRepository(ISessionContext sessionContext)
		{
			lock (registeredSessionLock)
			{
				// Hands out the owned repository's Value without its ownership; returns null when
				// no repository is registered for the key.
				if (registeredSessions.TryGetValue(sessionContext.GetContextKey(), out var repositoryContext))
					return repositoryContext.DataStreamRepository.Value;
			}

			return null;
		}

		private Session GetRegisteredSession(ISessionContext sessionContext)
		{
			lock (registeredSessionLock)
			{
				if (registeredSessions.TryGetValue(sessionContext.GetContextKey(), out var repositoryContext))
					return repositoryContext.Session;
			}

			return null;
		}

		private void ProcessFlushRequest(FlushRequest flushRequest)
		{
			try
			{
				Log.Debug(flushRequest.SessionContext.SessionKey, "Memory manager FlushAndRetainSessionData {0}", flushRequest.SessionContext.SessionKey);

				// Unlike FlushAndReleaseSessionData, the selected slots are flushed but not
				// removed from the selector or released.
				var slotsToFlush = slotSelector.SelectSessionSlotsToFlush(flushRequest.SessionContext);
				FlushSlots(slotsToFlush);
			}
			catch (Exception exception)
			{
				Log.Error(exception, "Memory manager FlushAndRetainSessionData {0}", flushRequest.SessionContext.SessionKey);
			}
			finally
			{
				// Completing in finally releases callers awaiting FlushAndRetainSessionData even
				// after an error, which is only logged.
				flushRequest.MarkRequestAsComplete();
			}
		}

		private long ReleaseSlot(IPartBase slot)
		{
			// A slot already in storage holds no allocator memory, so it is skipped and adds 0 to
			// the freed total.
			if (slot.DataLocation != DataLocation.DataInStorage)
			{
				var size = slot.StorageSizeAllocated;
				var slotReference = slot.GetSlotReference();
				slot.MarkAsInStorage();
				slotAllocator.ReleaseSlot(slot.SessionContext.SessionKey, slotReference);

				return size;
			}

			return 0;
		}

		private long ReleaseSlots(IList<IPartBase> slotsToRelease)
		{
			if (slotsToRelease.Count > 0)
			{
				Log.Info($"Released {slotsToRelease.Count} slots from memory.");
				// Example: releasing three 2 MB slots, one of them already in storage, returns 4
				// MB.
				return slotsToRelease.Sum(slot => ReleaseSlot(slot));
			}
			return 0;
		}

		private void UnregisterDatastreamRepository(ISessionContext sessionContext)
		{
			lock (registeredSessionLock)
			{
				if (registeredSessions.TryGetValue(sessionContext.GetContextKey(), out var repositoryContext))
				{
					repositoryContext.DataStreamRepository.SafeDispose();
					Log.Debug("UnregisterDatastreamRepository for session {0}", sessionContext.SessionKey);
					registeredSessions.Remove(sessionContext.GetContextKey());
				}
			}
		}

		private class FlushRequest
		{
			/// <summary>
			/// Completed with a null result; callers only observe completion.
			/// </summary>
			private readonly TaskCompletionSource<object> taskCompletionSource = new TaskCompletionSource<object>();
			public FlushRequest(ISessionContext context)
			{
				SessionContext = context;
			}

			public ISessionContext SessionContext { get; }

			public Task Task => taskCompletionSource.Task;

			public void MarkRequestAsComplete()
			{
				taskCompletionSource.SetResult(null);
			}
		}

		/// <summary>
		/// Mutable so RegisterDatastreamRepository can swap the session and repository of an
		/// existing entry, and Dispose can clear the session.
		/// </summary>
		private class SessionChannelDataStreamRepositoryContext
		{
			public Owned<IChannelDataStreamRepository> DataStreamRepository { get; set; }

			public Session Session { get; set; }
		}
	}
}
