/*
 * Slot contract that combines IPartBase and ISupportUpdates with delta bytes, filestream
 * bookkeeping, size and usage figures, and separate staleness checks: one for writing, and one for
 * reading that is judged against a supplied selection time.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Infrastructure.Updates;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ISlotReaderWriter : IPartBase, ISupportUpdates
    {
        ICanSerialize Deltas { get; }
        FileStreamIndexEntry DeltasIndexEntry { get; }
        long EndTimestamp { get; }

        void SetDeltas(byte[] deltas);
        void MergeUpdates();
        void MarkAsInStorage();
        void SetDataFilestreamInfo(FilestreamInfo filestreamInfo);
        int GetSlotSize();
        bool IsStaleForWrite();
        bool IsStaleForRead(DateTime selectionTime);
        double GetSlotUsage();
    }
}
