/*
 * Base for a memory-managed block of channel data that lives either in memory or in filestream
 * storage. It tracks the block's location, dirty state, index timestamps and last read and write
 * times. Derived classes supply the storage slot, serialization and population. This class decides
 * when a part may be freed or flushed and, through CheckPopulated, asks the IMemoryManager to
 * reload a part whose data is in storage. Writes set Dirty through UpdateLastWrittenTime, and
 * MarkAsFlushed or MarkAsReadFromStorage clear it.
 */
using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    internal abstract class PartBase : IPartBase
    {
        /// <summary>
        /// Serializes reloads in CheckPopulated, so concurrent readers trigger only one population
        /// of the part.
        /// </summary>
        private readonly object populationLocker = new object();

        /// <summary>
        /// False for parts created with inMemory set. Such parts never report CanBeFreed or
        /// ShouldBeFlushed.
        /// </summary>
        private readonly bool canBeRemovedFromMemory;
        private readonly IMemoryManager memoryManager;
        /// <summary>
        /// Used as the cap when choosing the filestream write version.
        /// </summary>
        private readonly Version sessionMinimumVersionToRead;
        protected bool Disposed;
        public IList<UpdateStorageInfo> UpdateStorageInfos { get; } = new List<UpdateStorageInfo>();

        protected PartBase(uint entityId, Session session, ChannelDataStreamInfo dataStreamInfo, IMemoryManager memoryManager, DataLocation dataLocation, FilestreamDataType dataType, bool inMemory)
        {
            this.memoryManager = memoryManager;
            canBeRemovedFromMemory = !inMemory;
            // Without a session, the context is the default value and the minimum read version
            // falls back to 1.0.
            if (session == null)
            {
                SessionContext = default(SessionContext);
                sessionMinimumVersionToRead = new Version("1.0");
            }
            else
            {
                SessionContext = session.SessionContext;
                sessionMinimumVersionToRead = new Version(session.MinimumVersionToRead);
            }

            DataLocation = dataLocation;
            FilestreamDataType = dataType;
            Id = entityId;
            UpdateLastReadTime();

            // Without stream info, DataFileStreamInfo and both index entries stay null, so
            // StartTime, EndTime and SampleCount have no index entry to read.
            if (dataStreamInfo == null)
            {
                return;
            }

            DataFileStreamInfo = dataStreamInfo.DataFileStreamInfo;
            DataIndexEntry = dataStreamInfo.DataIndex;
            DeltasIndexEntry = dataStreamInfo.DeltasIndex;
        }

        // Temporarily public
        public bool CanBeFreed
        {
            // A part is freeable only when it is removable, currently in memory, already backed by
            // a filestream and holds no unwritten changes.
            get { return canBeRemovedFromMemory && DataLocation == DataLocation.DataInMemory && DataFileStreamInfo != null && !Dirty; }
        }

        public abstract void ConfigureStorage(ISlotReference slotReference);

        public abstract ISlotReference CreateStorage(int storageSize);

        public FileStreamInfo DataFileStreamInfo { get; private set; }
        public FileStreamIndexEntry DataIndexEntry { get; private set; }
        public DataLocation DataLocation { get; protected set; }

        // Temporarily public
        public FileStreamIndexEntry DeltasIndexEntry { get; protected set; }

        public bool Dirty { get; set; }

        public long EndTime
        {
            get { return DataIndexEntry.EndTimestamp; }
            private set { DataIndexEntry.EndTimestamp = value; }
        }

        public FilestreamDataType FilestreamDataType { get; private set; }

        protected Version FilestreamVersion
        {
            get { return DataFileStreamInfo == null ? null : DataFileStreamInfo.Version; }
        }

        public uint Id { get; private set; }

        public long LastReadTime { get; private set; }

        /// <summary>
        /// The most recent of the read and write stamps: read 500 and written 700 gives 700.
        /// </summary>
        public long LastUsedTime
        {
            get { return Math.Max(LastWrittenTime, LastReadTime); }
        }

        public long LastWrittenTime { get; set; }

        public long? SampleCount
        {
            get { return DataIndexEntry.SampleCount; }
        }

        public ISessionContext SessionContext { get; internal set; }

        public SlotType SlotType { get; internal set; }

        public long StartTime
        {
            get { return DataIndexEntry.StartTimestamp; }
            private set { DataIndexEntry.StartTimestamp = value; }
        }

        public int StorageSizeAllocated
        {
            get { return GetAllocatedStorageSize(); }
        }

        public int StorageSizeRequired
        {
            get { return GetStorageSizeRequired(); }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public bool HasUnflushedData()
        {
            return DataLocation == DataLocation.DataInMemory && Dirty;
        }

        public void MarkAsFlushed()
        {
            Dirty = false;
        }

        /// <summary>
        /// The slot reference is cleared through the derived ConfigureStorage before the location
        /// flips, so a later CheckPopulated goes through the memory manager again.
        /// </summary>
        public virtual void MarkAsInStorage()
        {
            ConfigureStorage(null);
            DataLocation = DataLocation.DataInStorage;
        }

        /// <summary>
        /// Freshly loaded data matches storage, so the part is not dirty.
        /// </summary>
        public void MarkAsReadFromStorage()
        {
            DataLocation = DataLocation.DataInMemory;
            Dirty = false;
        }

        public void SetDataFilestreamInfo(FileStreamInfo fileStreamInfo)
        {
            DataFileStreamInfo = fileStreamInfo;
        }

        /// <summary>
        /// Parts pinned in memory are never reported for flushing, even when dirty.
        /// </summary>
        public bool ShouldBeFlushed()
        {
            return canBeRemovedFromMemory && HasUnflushedData();
        }

        public abstract ISlotReference GetSlotReference();

        public abstract void Populate(byte[] partData, byte[] deltas);

        public abstract bool Serialize(PersistenceBuffer data, PersistenceBuffer deltasData);

        public abstract void SetFilestreamPositionForData(long fileStreamPosition, int dataLength);

        public abstract void SetUpdates(byte[] updateData);

        /// <summary>
        /// Stamps both times with the same value, so LastUsedTime equals it afterwards.
        /// </summary>
        public void UpdateLastUsed(long currentTimeInMilliseconds)
        {
            LastWrittenTime = currentTimeInMilliseconds;
            LastReadTime = currentTimeInMilliseconds;
        }

        public override string ToString()
        {
            return $"DataLocation: {DataLocation}, LastReadTime {LastReadTime}, LastWrittenTime {LastWrittenTime}";
        }

        protected void CheckPopulated()
        {
            // Double-checked: the unlocked test skips the lock in the common in-memory case. The
            // test inside the lock stops a second waiting thread from repopulating after the first
            // has finished.
            if (DataLocation == DataLocation.DataInMemory)
            {
                return;
            }

            lock (populationLocker)
            {
                if (DataLocation == DataLocation.DataInMemory)
                {
                    return;
                }

                // The read stamp is set before loading, so LastUsedTime reflects this read.
                LastReadTime = SystemTime.CurrentTimeInMilliseconds;
                memoryManager.PopulatePartFromStorage(this);
            }
        }

        /// <summary>
        /// The Disposed flag makes repeat calls return at once. The update list is cleared only on
        /// explicit disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }
            Disposed = true;

            if (disposing)
            {
                if (UpdateStorageInfos != null)
                {
                    UpdateStorageInfos.Clear();
                }
            }
        }

        protected abstract int GetStorageSizeRequired();

        protected Version GetVersionForReadingFilestream()
        {
            return FilestreamVersion;
        }

        protected Version GetVersionForWritingFilestream()
        {
            // Writes with the lower of the session's minimum read version and the database
            // version: session 1.0 with database 2.1 gives 1.0.
            var databaseVersion = new Version(SessionContext.ConnectionContext.DatabaseVersion);
            return sessionMinimumVersionToRead < databaseVersion ? sessionMinimumVersionToRead : databaseVersion;
        }

        protected void UpdateLastReadTime()
        {
            LastReadTime = SystemTime.CurrentTimeInMilliseconds;
        }

        /// <summary>
        /// Any write marks the part dirty, which HasUnflushedData, ShouldBeFlushed and CanBeFreed
        /// all depend on.
        /// </summary>
        protected void UpdateLastWrittenTime()
        {
            LastWrittenTime = SystemTime.CurrentTimeInMilliseconds;
            Dirty = true;
        }

        protected void UpdateSampleCount(int sampleCount)
        {
            // A missing count is treated as no samples yet, so the first call sets it and later
            // calls add to it.
            if (DataIndexEntry.SampleCount.HasValue)
            {
                DataIndexEntry.SampleCount = DataIndexEntry.SampleCount + sampleCount;
            }
            else
            {
                DataIndexEntry.SampleCount = sampleCount;
            }
        }

        /// <summary>
        /// Only ever widens the indexed range: with [100,200], a call with (150,250) gives
        /// [100,250], and (120,180) changes nothing.
        /// </summary>
        protected void UpdateTimestamps(long startTime, long endTime)
        {
            StartTime = startTime < StartTime ? startTime : StartTime;
            EndTime = endTime > EndTime ? endTime : EndTime;
        }

        private int GetAllocatedStorageSize()
        {
            // Reports zero when no slot is assigned.
            var currentReference = GetSlotReference();
            if (currentReference != null)
            {
                return currentReference.SlotSize;
            }
            return 0;
        }
    }
}
