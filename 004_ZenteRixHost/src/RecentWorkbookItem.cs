/*
 * A mutable value type that describes one recently opened workbook by identifier, file name, path
 * and a tick count for when it was added. Because it is a struct, it is copied on assignment.
 */
using System;

namespace ZenteRix.Host
{
    internal struct RecentWorkbookItem
    {
        /// <summary>
        /// The ": this()" call zero-initialises the struct so that its auto-properties can be
        /// assigned inside the constructor.
        /// </summary>
        public RecentWorkbookItem(
            Guid identifier,
            string fileName,
            string filePath,
            long dateAddedTicks)
            : this()
        {
            Identifier = identifier;
            FileName = fileName;
            FilePath = filePath;
            DateAddedTicks = dateAddedTicks;
        }

        public long DateAddedTicks { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public Guid Identifier { get; set; }
    }
}
