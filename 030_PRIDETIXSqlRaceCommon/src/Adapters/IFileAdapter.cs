/*
 * Contract for single-file operations: existence checks, size and last-write-time queries, opening
 * streams, reading all lines, and waiting for a file to become readable.
 */
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Common.Adapters
{
	internal interface IFileAdapter
    {
        void               Delete(string filePath);
        bool               Exists(string fullPath);
        bool               ExistsWithTimeout(string fullPath);
        long               GetFileLength(string path);
        DateTime           GetLastWriteTime(string path);
        Stream             Open(string path, FileMode mode);
        Stream             Open(string path, FileMode mode, FileAccess fileAccess, FileShare fileShare);
        Stream             OpenRead(string path);
        string[]           ReadAllLines(string path);
        /// <summary>
        /// Unlike ExistsWithTimeout, the caller supplies the timeout here.
        /// </summary>
        bool               WaitUntilFileIsReadable(string filePath, int timeoutMs);
    }
}
