using System;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// This is what the DA is expected to save as a persistent path to the filestream BLOB
    /// </summary>
    internal class FilestreamInfo
    {
        /// <summary>
        /// Pairs the identifier of a filestream BLOB with the path it is stored at.
        /// </summary>
        public FilestreamInfo(Guid guid, string path)
        {
            Path = path;
            Guid = guid;
        }

        public string Path { get; private set; }
        public Guid Guid { get; private set; }
    }
}
