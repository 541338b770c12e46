/*
 * Pairs a filestream index entry with its filestream info; both are set once in the constructor
 * and are read-only from outside.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Updates
{
    internal class UpdateStorageInfo
    {
        public UpdateStorageInfo(FileStreamIndexEntry fileStreamIndexEntry, FileStreamInfo fileStreamInfo)
        {
            this.FileStreamIndexEntry = fileStreamIndexEntry;
            this.FileStreamInfo = fileStreamInfo;
        }

        public FileStreamIndexEntry FileStreamIndexEntry { get; private set; }

        public FileStreamInfo FileStreamInfo { get; private set; }
    }
}
