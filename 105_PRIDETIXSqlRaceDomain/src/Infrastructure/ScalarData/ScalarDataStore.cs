/*
 * Stores fixed-size scalar rows for one channel entity in segments kept in a list sorted by start
 * time, and extracts single channel cells from those rows. Existing persisted streams are loaded
 * lazily on first use through a double-checked lock and merged into a single segment keyed at
 * long.MinValue. New data is written to the segment under that same key, created on demand with a
 * capacity averaged from earlier segments and registered with the memory manager for storage.
 * Reading a channel walks every segment in key order and concatenates that cell's bytes. Dispose
 * releases the definition, the segments and the lookup tables.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.ChannelData;
using PRIDETIX.SqlRace.Enumerators;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData
{
	internal class ScalarDataStore : IScalarDataStore, IDisposable
	{
		private readonly object filestreamLocker = new object();
        private const int NumberOfPreviousSegmentsToConsider = 3;
		private readonly Session session;
		private readonly uint channelIdKey;
		private readonly ScalarDataDefinition scalarDataDefinition;
		private readonly IMemoryManager memoryManager;
		private readonly IChannelDataStreamRepository channelDataStreamRepository;
		private readonly object writeLocker = new object();
		private Dictionary<long, ChannelDataStreamInfo> scalarDataFilestreams;
		private SortedList<long, IScalarDataSegment> scalarDataSegments;
		private Dictionary<uint, ScalarDataCell> scalarCellsLookup;
		private bool disposed;
		

		public ScalarDataStore(Session session, uint channelIdKey, ScalarDataDefinition scalarDataDefinition, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository)
		{
			this.session = session;
			this.channelIdKey = channelIdKey;
			this.scalarDataDefinition = scalarDataDefinition;
			this.memoryManager = memoryManager;
			this.channelDataStreamRepository = channelDataStreamRepository;

			scalarDataSegments = new SortedList<long, IScalarDataSegment>();
			// Maps each cell's channel id to its cell; ToDictionary throws if two cells share a
			// channel id.
			scalarCellsLookup = scalarDataDefinition.ScalarDataCells.ToDictionary(x => x.ChannelId, x => x);
		}

		public ScalarDataStore(Session session, ScalarDataDefinition rowDataDefinition, IMemoryManager memoryManager, IChannelDataStreamRepository channelDataStreamRepository) 
			: this(session, rowDataDefinition.EntityId, rowDataDefinition, memoryManager, channelDataStreamRepository)
		{}

		public ScalarDataDefinition Definition => scalarDataDefinition;

		public IList<ScalarDataCell> ScalarDataCells => scalarDataDefinition.ScalarDataCells;

		public void Add(uint channelId, byte[] data)
		{
			CheckSegmentsAreConstructed();

			// Every row is written at this fixed key, so all new data goes into one segment.
			const long timestamp = long.MinValue;
			var segment = GetSegmentToWrite(timestamp);
			segment.Add(timestamp, data);
			// Stamping the write time and marking the part dirty lets the segment be picked up for
			// flushing.
			segment.LastWrittenTime = SystemTime.CurrentTimeInMilliseconds;
			((PartBase)segment).Dirty = true;
		}

		public byte[] GetChannelData(uint channelId)
		{
			var scalarDataCell = GetScalarCellForChannel(channelId);
			if (scalarDataCell == null)
			{
				// Channels not in the definition yield an empty array rather than null.
				return new byte[] { };
			}
			
			CheckSegmentsAreConstructed();

			var data = new List<byte[]>();
			foreach (var rowDataSegmentKeyValue in scalarDataSegments)
			{
				var segmentChannelData = rowDataSegmentKeyValue.Value.GetChannelData(long.MinValue, long.MaxValue, scalarDataCell);
				// Each segment returns one slice per row; slices are appended in segment order,
				// then flattened into one array.
				data.AddRange(segmentChannelData.Select(x => x.Value));
			}

			return data.SelectMany(x => x).ToArray();
		}

		public long GetSampleCount()
		{
			CheckSegmentsAreConstructed();

			var numberOfSegments = scalarDataSegments.Values.Count;
			var sampleCount = 0L;
			for (int i = 0; i < numberOfSegments; i++)
			{
				// Segments without a known count are skipped rather than counted as zero.
				if (scalarDataSegments.Values[i].SampleCount.HasValue)
				{
					sampleCount += scalarDataSegments.Values[i].SampleCount.Value;
				}
			}

			return sampleCount;
		}

		public bool ValidateDataLength(long timestamp, int dataLength)
		{
			// Rows are fixed length, so data is valid only if it matches the definition's row size
			// exactly.
			return scalarDataDefinition.ScalarSizeInBytes == dataLength;
		}

		public bool ContainsChannel(uint channelId)
		{
			return scalarDataDefinition.ContainsChannel(channelId);
		}

		private void CheckSegmentsAreConstructed()
		{
			// Fast path with no lock once the streams have been loaded.
			if (scalarDataFilestreams != null)
			{
				return;
			}

			lock (filestreamLocker)
			{
				if (scalarDataFilestreams == null)
				{
					var filestreams = channelDataStreamRepository.GetDataStreamInfosForChannel(channelIdKey, ChannelDataSourceType.ScalarData);
					if (filestreams.Count > 0)
					{
						// With no persisted streams the empty list from the constructor stays in
						// place.
						scalarDataSegments = BuildChannelSegments(filestreams);
					}
					// Published last with a volatile write, so a thread that sees the non-null
					// streams on the fast path also sees the segments assigned above.
					Volatile.Write(ref scalarDataFilestreams, filestreams);
				}
			}
		}

		/// <summary>
		/// Every loaded segment uses the same long.MinValue key, so the first becomes the single
		/// result and the rows of each later one are copied into it; the result therefore holds at
		/// most one segment.
		/// </summary>
		private SortedList<long, IScalarDataSegment> BuildChannelSegments(Dictionary<long, ChannelDataStreamInfo> dataStreamInfos)
		{
			var entityId = scalarDataDefinition.EntityId;
			var allDataSegments = new SortedList<long, IScalarDataSegment>();

			foreach (var keyValue in dataStreamInfos)
			{
				var loadedSegment = new ScalarDataStoreSegment(session, memoryManager, scalarDataDefinition.ScalarSizeInBytes, entityId, keyValue.Value, 1024);
				var startTimeKey = long.MinValue;
				if (allDataSegments.TryGetValue(startTimeKey, out var dataSegment))
				{
					var dataRows = loadedSegment.GetScalarRows(loadedSegment.StartTime, loadedSegment.EndTime);
					foreach (var dr in dataRows)
					{
						dataSegment.Add(dr.Key, dr.Value);
					}
				}
				else
				{
					allDataSegments[startTimeKey] = loadedSegment;
				}
			}

			return allDataSegments;
		}

		/// <summary>
		/// Lookup and creation run under writeLocker so two writers cannot both build a segment for
		/// the same key.
		/// </summary>
		internal IScalarDataSegment GetSegmentToWrite(long timestamp)
		{
			lock (writeLocker)
			{
				// Get floored timestamp
				var flooredTimestamp = timestamp;

				// Get segment for timestamp if created
				var segment = GetSegmentForTimestamp(flooredTimestamp);
				if (segment != null)
				{
					return segment;
				}

				// If we get here, we need to create a new segment with the required data length
				var sampleCount = CalculateSampleCapacity(flooredTimestamp, NumberOfPreviousSegmentsToConsider);

				segment = new ScalarDataStoreSegment(timestamp, session, memoryManager, scalarDataDefinition.ScalarSizeInBytes, scalarDataDefinition.EntityId, sampleCount);
				// Storage is assigned before the segment is published in the list.
				memoryManager.AssignStorageForPart(segment);
				scalarDataSegments[flooredTimestamp] = segment;

				return segment;
			}
		}

		private IScalarDataSegment GetSegmentForTimestamp(long flooredTimestamp)
		{
			if (!scalarDataSegments.TryGetValue(flooredTimestamp, out var segment))
			{
				return null;
			}

			return segment;
		}

		/// <summary>
		/// Calculates the capacity to use for a segment based on the previous segments.
		/// </summary>
		/// <param name="flooredTimestamp">Timestamp floored to the segment duration start.</param>
		/// <param name="numberOfPreviousSegmentsToConsider">Number of previous segments to include.</param>
		/// <returns>The calculated capacity.</returns>
		private int CalculateSampleCapacity(long flooredTimestamp, int numberOfPreviousSegmentsToConsider)
		{
			var timestamp = flooredTimestamp;
			var previousSampleCount = 0L;
			var validSegmentCount = 0;

			for (var i = 0; i < numberOfPreviousSegmentsToConsider; i++)
			{
				timestamp -= memoryManager.DefaultRowDataSlotTimeRange;
				var sampleCount = GetSampleCountForSegment(timestamp);
				if (sampleCount > 0)
				{
					previousSampleCount += sampleCount;
					validSegmentCount++;
				}
			}

			// Averages the counts of up to three earlier segments that have samples, e.g. counts
			// of 300 and 600 with one segment missing give 900 / 2 = 450; with none it falls back
			// to 1024.
			return validSegmentCount == 0 || previousSampleCount == 0
				? 1024
				: Convert.ToInt32(previousSampleCount) / validSegmentCount;
		}

		private long GetSampleCountForSegment(long flooredTimestamp)
		{
			// -1 marks a missing segment or an unknown count; both, like zero, are excluded by the
			// caller.
			var sampleCount = -1L;
			if (scalarDataSegments.TryGetValue(flooredTimestamp, out var segment))
			{
				if (segment.SampleCount.HasValue)
				{
					sampleCount = segment.SampleCount.Value;
				}
			}

			return sampleCount;
		}

		private ScalarDataCell GetScalarCellForChannel(uint channelId)
		{
			if (scalarCellsLookup == null)
			{
				return null;
			}

			if (!scalarCellsLookup.TryGetValue(channelId, out var scalarDataCell))
			{
				return null;
			}

			return scalarDataCell;
		}

		public void Dispose()
		{
			Dispose(disposing: true);
		}

		private void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls no-ops.
			if (!disposed)
			{
				this.disposed = true;
				if (disposing)
				{
					(this.scalarDataDefinition as IDisposable).SafeDispose();

					if (scalarDataFilestreams != null)
					{
						scalarDataFilestreams.Clear();
					}

					if (scalarDataSegments != null)
					{
						foreach (var dataSegment in scalarDataSegments)
						{
							dataSegment.Value.SafeDispose();
						}
						scalarDataSegments.Clear();
					}

					if (ScalarDataCells != null)
					{
						scalarCellsLookup.Clear();
					}
				}
			}
		}
	}
}
