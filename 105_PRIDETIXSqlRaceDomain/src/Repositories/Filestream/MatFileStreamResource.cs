using System.IO;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// A filestream held as a file of its own beside a server database (the Mat file stream
    /// type), read or written in one access mode.
    /// </summary>
    internal class MatFileStreamResource : FileStreamResourceBase
    {
        private MatFileStreamResource(Stream fileStream, AccessMode accessMode, bool isEncrypted)
            : base(fileStream, accessMode, isEncrypted)
        {
        }

        /// <summary>
        /// Opens the file at the path for reading, or creates it for writing.
        /// </summary>
        public static MatFileStreamResource CreateMatFileStreamResource(string path, AccessMode accessMode = AccessMode.Read, bool isEncrypted = false)
        {
            var fileStream = accessMode == AccessMode.Write
                ? new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read)
                : new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new MatFileStreamResource(fileStream, accessMode, isEncrypted);
        }
    }
}
