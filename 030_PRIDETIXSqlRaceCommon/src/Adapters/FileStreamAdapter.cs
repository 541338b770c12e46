/*
 * Creates and deletes file streams, and tests whether a folder accepts both reading and writing by
 * creating and then removing a uniquely named temporary file in it.
 */
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal class FileStreamAdapter : IFileStreamAdapter
    {
        private readonly IPathAdapter pathAdapter;

        public FileStreamAdapter(IPathAdapter pathAdapter)
        {
            this.pathAdapter = pathAdapter;
        }

        public FileStream Create(string path, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            return new FileStream(path, fileMode, fileAccess, fileShare);
        }

        public void Delete(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// Returns the stream's read and write capabilities when the probe file can be created. Any
        /// error is logged and rethrown rather than turned into false. The probe file is deleted in
        /// finally, whether or not the test succeeded.
        /// </summary>
        public bool CanReadAndWrite(string path)
        {
            string tempFile = pathAdapter.Combine(path, pathAdapter.GetTempFileName());

            try
            {
                using (FileStream stream = Create(tempFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                    return stream.CanRead && stream.CanWrite;
                }
            }
            catch (UnauthorizedAccessException)
            {
                Log.Error("Unable to access path: {0}", path);
                throw;
            }
            catch (System.Exception error)
            {
                Log.Error(error, "Error testing access for path: {0}", path);
                throw;
            }
            finally
            {
                if (File.Exists(tempFile))
                {
                    Delete(tempFile);
                }
            }
        }
    }
}
