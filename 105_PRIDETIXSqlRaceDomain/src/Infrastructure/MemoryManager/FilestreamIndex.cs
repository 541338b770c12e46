using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    /// <summary>
    /// The index stored with a file stream: its entries in the order they were added, keyed by
    /// that position.
    /// </summary>
    internal class FilestreamIndex
    {
        public FilestreamIndex()
        {
            IndexEntries = new Dictionary<int, FileStreamIndexEntry>();
        }

        public FilestreamIndex(int capacity)
        {
            IndexEntries = new Dictionary<int, FileStreamIndexEntry>(capacity);
        }

        public Dictionary<int, FileStreamIndexEntry> IndexEntries { get; }

        public void AddIndexEntry(FileStreamIndexEntry entry)
        {
            IndexEntries.Add(IndexEntries.Count, entry);
        }
    }
}
