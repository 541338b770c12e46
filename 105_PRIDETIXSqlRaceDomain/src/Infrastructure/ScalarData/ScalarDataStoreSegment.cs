/*
 * Holds one segment of fixed-length scalar rows as a memory-managed part, with the rows kept in a
 * ScalarDataArray slot. The first public constructor builds a new in-memory segment with an empty
 * stream entry at a given start time; the second wraps a stream entry already in storage. The
 * memory manager sizes storage through GetStorageSizeRequired, creates it with CreateStorage and
 * hands it back through ConfigureStorage; reads and writes first call CheckPopulated. Persisted
 * bytes come back through Populate, queued updates through SetUpdates, and Serialize writes the
 * whole array with no deltas.
 */
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Serialization;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.ScalarData
{
	internal class ScalarDataStoreSegment : PartBase, IScalarDataSegment
	{
		private readonly object serializerLock = new object();
		private readonly int scalarDataLength;
		private readonly IMemoryManager memoryManager;
		private readonly int sampleCapacity;

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarDataStoreSegment" /> class.
		/// </summary>
		/// <param name="startTime">Start time of segment.</param>
		/// <param name="session">The session.</param>
		/// <param name="memoryManager">The memory manager.</param>
		/// <param name="scalarSizeInBytes">Size of the scalar.</param>
		/// <param name="entityId">The entity identifier.</param>
		/// <param name="sampleCapacity">Capacity for the number of scalar values to be stored.</param>
		public ScalarDataStoreSegment(long startTime, Session session, IMemoryManager memoryManager, int scalarSizeInBytes, uint entityId, int sampleCapacity)
			: this(session, scalarSizeInBytes, entityId, ChannelDataStreamInfo.CreateEmptyChannelDataStreamInfo(entityId, FileStreamIndexEntryType.ScalarData, startTime), memoryManager, DataLocation.DataInMemory, sampleCapacity)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ScalarDataStoreSegment"/> class.
		/// </summary>
		/// <param name="session"></param>
		/// <param name="memoryManager">The memory manager.</param>
		/// <param name="scalarSizeInBytes">Size of the scalar.</param>
		/// <param name="entityId">The entity identifier.</param>
		/// <param name="dataStreamInfo">The data stream information.</param>
		/// <param name="sampleCapacity">Capacity for the number of scalar values to be stored.</param>
		public ScalarDataStoreSegment(Session session, IMemoryManager memoryManager, int scalarSizeInBytes, uint entityId, ChannelDataStreamInfo dataStreamInfo, int sampleCapacity)
			: this(session, scalarSizeInBytes, entityId, dataStreamInfo, memoryManager, DataLocation.DataInStorage, sampleCapacity)
		{
		}

		private ScalarDataStoreSegment(Session session, int scalarDataLength, uint entityId, ChannelDataStreamInfo dataStreamInfo, IMemoryManager memoryManager, DataLocation dataLocation, int sampleCapacity) : base(entityId, session, dataStreamInfo, memoryManager, dataLocation, FilestreamDataType.ChannelData, false)
		{
			this.scalarDataLength = scalarDataLength;
			this.memoryManager = memoryManager;
			this.sampleCapacity = sampleCapacity;
			SlotType = SlotType.Scalar;
		}

		private ScalarDataArray ScalarData { get; set; }

		/// <summary>
		/// Built from StartTime and EndTime, which Add widens through UpdateTimestamps.
		/// </summary>
		public TimeRange TimeRange => new TimeRange(StartTime, EndTime);

		public bool IsFull => ScalarData != null && ScalarData.IsFull;

		/// <summary>
		/// A segment with no persisted length is sized from row length, capacity and the manager's
		/// maximum slot size, otherwise from the stored data length; both are rounded with
		/// RoundUpToMultipleOf1000.
		/// </summary>
		protected override int GetStorageSizeRequired()
		{
			if (DataIndexEntry == null || DataIndexEntry.DataLength <= 0)
			{
				return CalculateSlotSize();
			}

			return DataIndexEntry.DataLength.RoundUpToMultipleOf1000();
		}

		private int CalculateSlotSize()
		{
			var slotSize = Utilities.CalculateRowDataSlotSize(scalarDataLength, memoryManager.MaximumSlotSize, sampleCapacity);
			return slotSize.RoundUpToMultipleOf1000();
		}

		/// <summary>
		/// Nothing is stored while no slot is configured. The sample count grows only when AddData
		/// reports success, but the time range widens on every call.
		/// </summary>
		public void Add(long timestamp, byte[] data)
		{
			CheckPopulated();

			var scalarDataArray = ScalarData;
			if (scalarDataArray != null)
			{
				if (scalarDataArray.AddData(timestamp, data))
				{
					UpdateSampleCount(1);
				}

				UpdateTimestamps(timestamp, timestamp);
			}
		}

		public List<KeyValuePair<long, byte[]>> GetChannelData(long startTime, long endTime, ScalarDataCell scalarDataCell)
		{
			CheckPopulated();
			UpdateLastReadTime();

			// The cell's size and offset within a row choose which bytes of each row are returned.
			var sizeInBytes = scalarDataCell.SizeInBytes;
			var offsetInRow = scalarDataCell.OffsetInRow;

			return ScalarData.GetSliceThroughRows(startTime, endTime, sizeInBytes, offsetInRow);
		}

		public SortedList<long, byte[]> GetScalarRows(long startTime, long endTimestamp)
		{
			CheckPopulated();
			UpdateLastReadTime();

			return ScalarData.GetScalarDataRows(startTime, endTimestamp);
		}

		/// <summary>
		/// Fills the existing ScalarData, so storage must already be configured.
		/// </summary>
		public override void Populate(byte[] partData, byte[] deltas)
		{
			var deserializer = new ScalarDataArraySerializer();
			deserializer.Deserialize(partData, scalarDataLength, ScalarData);
		}

		/// <summary>
		/// Each update is replayed through Add, which also keeps the sample count and time range up
		/// to date.
		/// </summary>
		public override void SetUpdates(byte[] updateData)
		{
			var serializer = new FlushableItemCollectionSerializer();
			var itemCollection = serializer.Deserialize(updateData, DataUpdate.FromBytes);

			// Merge values
			MergeUpdates(itemCollection);
		}

		/// <summary>
		/// Returns false when the segment need not be flushed or nothing was written; the lock
		/// keeps two flushes from serialising the same array at once.
		/// </summary>
		public override bool Serialize(MemoryManager.PersistenceBuffer data, MemoryManager.PersistenceBuffer deltasData)
		{
			lock (serializerLock)
			{
				if (!ShouldBeFlushed())
				{
					return false;
				}

				GetDataBytes(data);
				// The full array is written each time, so no delta bytes are produced.
				deltasData.Length = 0;

				// Check data has been serialized
				return data.Length > 0;
			}
		}

		private void GetDataBytes(MemoryManager.PersistenceBuffer data)
		{
			var scalarDataArray = ScalarData;
			// No slot means zero length, which makes Serialize return false.
			if (scalarDataArray == null)
			{
				data.Length = 0;
				return;
			}

			var serializer = new ScalarDataArraySerializer();
			serializer.Serialize(scalarDataArray, data);
		}

		private void MergeUpdates(IEnumerable<IFlushable> updates)
		{
			foreach (var update in updates)
			{
				Add(update.Timestamp, update.Data);
			}
		}

		public override void SetFilestreamPositionForData(long fileStreamPosition, int dataLength)
		{
			// No differential update required, so DeltaFilestreamPosition and DeltaLength remaining at zero
			DataIndexEntry.SetFilestreamDetails(fileStreamPosition, dataLength, dataLength);
		}

		public override void ConfigureStorage(ISlotReference slotReference)
		{
			// The slot must be a ScalarDataArray or the cast throws; a null slot is accepted and
			// leaves ScalarData null.
			var scalarDataArray = (ScalarDataArray)slotReference;
			scalarDataArray?.Configure(scalarDataLength);

			ScalarData = scalarDataArray;
		}

		/// <summary>
		/// Both neighbour lookups populate the segment first and then defer to the array.
		/// </summary>
		public long GetNextLowerTimestamp(long timestamp)
		{
			CheckPopulated();
			return ScalarData.GetNextLowerTimestamp(timestamp);
		}

		public long GetNextHigherTimestamp(long timestamp)
		{
			CheckPopulated();
			return ScalarData.GetNextHigherTimestamp(timestamp);
		}

		
		public override string ToString()
		{
			return string.Format("ScalarDataStoreSegment: TimeRange {0}, Id {1}, StorageSizeRequired {2}", TimeRange, Id, StorageSizeRequired);
		}

		/// <summary>
		/// The array is built from the granted storage size and the row length.
		/// </summary>
		public override ISlotReference CreateStorage(int storageSize)
		{
			return new ScalarDataArray(storageSize, scalarDataLength);
		}

		public override ISlotReference GetSlotReference()
		{
			return ScalarData;
		}
	}
}
