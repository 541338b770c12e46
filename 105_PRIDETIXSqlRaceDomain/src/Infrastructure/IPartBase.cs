/*
 * A disposable data part with a time span, a storage slot, file-stream positions and usage
 * timestamps. Its members move data between memory and storage. They create or configure slot
 * storage, serialise into persistence buffers, populate from part and delta bytes, and track
 * flushed, dirty and in-storage state.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure;

internal interface IPartBase : IDisposable
{
    #region Properties

    bool CanBeFreed { get; }

    FileStreamInfo DataFileStreamInfo { get; }

    FileStreamIndexEntry DataIndexEntry { get; }

    DataLocation DataLocation { get; }

    FileStreamIndexEntry DeltasIndexEntry { get; }

    /// <summary>
    /// One of only two settable properties, along with LastWrittenTime; every other property is
    /// read-only.
    /// </summary>
    bool Dirty { get; set; }

    long EndTime { get; }

    FilestreamDataType FilestreamDataType { get; }

    uint Id { get; }

    long LastReadTime { get; }

    long LastUsedTime { get; }

    long LastWrittenTime { get; set; }

    /// <summary>
    /// The number of samples. Only periodic parts have a sample count, so this will return null for synchro/scalar parts.
    /// </summary>
    long? SampleCount { get; }
    ISessionContext SessionContext { get; }

    SlotType SlotType { get; }

    long StartTime { get; }

    /// <summary>
    /// The allocated and required sizes are separate ints, so the two can differ for the same part.
    /// </summary>
    int StorageSizeAllocated { get; }

    int StorageSizeRequired { get; }

    IList<UpdateStorageInfo> UpdateStorageInfos { get; }

    #endregion

    #region Methods

    void ConfigureStorage(ISlotReference slotReference);

    /// <summary>
    /// CreateStorage takes a size and returns an ISlotReference, ConfigureStorage accepts one, and
    /// GetSlotReference returns one.
    /// </summary>
    ISlotReference CreateStorage(int storageSize);

    ISlotReference GetSlotReference();

    bool HasUnflushedData();

    void MarkAsFlushed();

    void MarkAsInStorage();

    void MarkAsReadFromStorage();

    void Populate(byte[] partData, byte[] deltas);

    /// <summary>
    /// Writes into separate data and delta buffers, matching the two byte arrays that Populate
    /// takes.
    /// </summary>
    bool Serialize(PersistenceBuffer data, PersistenceBuffer deltasData);

    void SetDataFilestreamInfo(FileStreamInfo fileStreamInfo);

    void SetFilestreamPositionForData(long fileStreamPosition, int dataLength);

    void SetUpdates(byte[] data);

    bool ShouldBeFlushed();

    void UpdateLastUsed(long currentTimeInMilliseconds);

    #endregion
}
