/*
 * Contract for items that carry updates: an id, an optional start timestamp, a flushable update
 * collection and storage infos. Updates are loaded from bytes, read back as bytes, and marked
 * flushed with filestream and index details.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Updates
{
    internal interface ISupportUpdates
    {
        uint Id { get; }
        long? StartTimestamp { get; }
        IFlushableItemCollection<IFlushable> Updates { get; }
        IList<UpdateStorageInfo> UpdateStorageInfos { get; }
    
        void MarkUpdatesAsFlushed(FilestreamInfo filestreamInfo, FileStreamIndexEntry indexEntry);
        void SetUpdates(byte[] updateData);
        byte[] GetUpdateBytes();
    }
}
