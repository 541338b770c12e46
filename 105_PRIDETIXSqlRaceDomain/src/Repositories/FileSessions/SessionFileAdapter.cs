/*
 * Passes file operations straight through to the wrapped file adapter and adds key computation for
 * session files. A single file's key is an MD5 hash of its lower-cased path and last write time. A
 * group key combines the keys of the session file and its same-named companions with other
 * extensions. A legacy key hashes the file's length, start time, end time and file name.
 */
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Common.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions
{
    internal class SessionFileAdapter : ISessionFileAdapter
    {
        private readonly IFileAdapter fileAdapter;

        public SessionFileAdapter(IFileAdapter fileAdapter)
        {
            this.fileAdapter = fileAdapter;
        }

        public void Delete(string filePath)
        {
            fileAdapter.Delete(filePath);
        }

        public bool Exists(string fullPath)
        {
            return fileAdapter.Exists(fullPath);
        }

        public bool ExistsWithTimeout(string fullPath)
        {
            return fileAdapter.ExistsWithTimeout(fullPath);
        }

        public long GetFileLength(string path)
        {
            return fileAdapter.GetFileLength(path);
        }

        public DateTime GetLastWriteTime(string path)
        {
            return fileAdapter.GetLastWriteTime(path);
        }

        public Stream Open(string path, FileMode mode)
        {
            return fileAdapter.Open(path, mode);
        }

        public Stream Open(string path, FileMode mode, FileAccess fileAccess, FileShare fileShare)
        {
            return fileAdapter.Open(path, mode, fileAccess, fileShare);
        }

        public Stream OpenRead(string path)
        {
            return fileAdapter.OpenRead(path);
        }

        public string[] ReadAllLines(string path)
        {
            return fileAdapter.ReadAllLines(path);
        }

        public bool WaitUntilFileIsReadable(string filePath, int timeoutMs)
        {
            return fileAdapter.WaitUntilFileIsReadable(filePath, timeoutMs);
        }

        /// <summary>
        /// Companion extensions are sorted before hashing, so the combined key does not depend on
        /// the order they are supplied in. The session file's own extension is skipped, compared
        /// case-sensitively, because its key is already first in the list. A new write time on any
        /// file in the group changes the group key.
        /// </summary>
        public Guid ComputeKey(string sessionFilePath, IEnumerable<string> extensionsInGroup)
        {
            var guids = new List<Guid> { ComputeKey(sessionFilePath) };
            var sessionFileExtension = Path.GetExtension(sessionFilePath);
            guids.AddRange(
                extensionsInGroup.OrderBy(
                    @extension => @extension).Where(
                    @extension => @extension != sessionFileExtension).Select(
                        @extension => ComputeKey(Path.ChangeExtension(sessionFilePath, @extension))));
            return GuidUtilities.Combine(guids.ToArray());
        }

        /// <summary>
        /// Hashes text such as "2048 10 20 run.ssn" for length 2048, start time 10 and end time 20.
        /// Only the file name is used, not its folder, and the file must exist for its length to be
        /// read.
        /// </summary>
        public Guid ComputeLegacyKey(string sessionFilePath, ulong startTime, ulong endTime)
        {
            var fileLength = new FileInfo(sessionFilePath).Length;
            var filename = Path.GetFileName(sessionFilePath);
            
            var input = $"{fileLength} {startTime} {endTime} {filename}"; 

            byte[] bytes = Encoding.UTF8.GetBytes(input);
            byte[] hash = MD5.Create().ComputeHash(bytes);
            return new Guid(hash);
        }

        /// <summary>
        /// The path is lower-cased and the write time is formatted with the invariant culture, so
        /// letter case in the path and the machine's culture do not change the key.
        /// </summary>
        private Guid ComputeKey(string file)
        {
            var fileBytes = Encoding.UTF8.GetBytes(file.ToLowerInvariant());
            var timeBytes = Encoding.UTF8.GetBytes(GetLastWriteTime(file).ToString(System.Globalization.CultureInfo.InvariantCulture));

            var buffer = new byte[fileBytes.Length + timeBytes.Length];
            Buffer.BlockCopy(fileBytes, 0, buffer, 0, fileBytes.Length);
            Buffer.BlockCopy(timeBytes, 0, buffer, fileBytes.Length, timeBytes.Length);
            return new Guid(MD5.Create().ComputeHash(buffer));
        }
    }
}
