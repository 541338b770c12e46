/*
 * Stores byte data as files named by a hash plus ".ffc" in an "ffc" subfolder of a chosen
 * directory (the system temp path by default), and opens them later as read-only streams. Each
 * write runs on a thread-pool task: the data first goes to a randomly named file in "_tmp", then
 * is moved into place under a lock only if no file for that hash exists yet. A temporary file that
 * was not moved is deleted afterwards.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using JetBrains.Annotations;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration.Cache
{
    internal class FastConfigurationFileCache : IFastConfigurationFileCache
    {
        private readonly string ffcCacheDir;
        private readonly string tmpDir;

        [Pure, NotNull]
        public static FastConfigurationFileCache CreateTempDirectoryCache()
        {
            return new FastConfigurationFileCache(Path.GetTempPath());
        }

        [Pure, NotNull]
        public static FastConfigurationFileCache CreateCache([NotNull] string cacheDir)
        {
            if (cacheDir == null)
            {
                throw new ArgumentNullException(nameof(cacheDir));
            }

            return new FastConfigurationFileCache(cacheDir);
        }

        private FastConfigurationFileCache([NotNull] string cacheDir)
        {
            this.ffcCacheDir = Path.Combine(cacheDir, "ffc");
            this.tmpDir = Path.Combine(this.ffcCacheDir, "_tmp");
        }
        
        public bool TryGetResourceStream([NotNull] string hash, out Stream stream)
        {
            if(hash == null){
                throw new ArgumentNullException("hash");
            }

            stream = null;

            var filePath = Path.Combine(this.ffcCacheDir, hash + ".ffc");
            // A missing file returns false without logging; a file removed between this check and
            // the open is caught below as FileNotFoundException, also unlogged.
            if (!File.Exists(filePath))
            {
                return false;
            }

            try
            {
                // FileShare.Read lets several readers hold the same cached file open at once; the
                // caller owns the returned stream and must dispose it.
                stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to access FFC cache folder");
                return false;
            }
        }

        public Task<bool> PutResourceData([NotNull] string hash, [NotNull] byte[] data)
        {
            if (hash == null)
            {
                throw new ArgumentNullException("hash");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Nulls throw here on the calling thread, not inside the task; the task yields true
            // only when this call created the file.
            return Task.Run(() => this.InternalPutFastConfigStream(hash, data));
        }

        private bool InternalPutFastConfigStream([NotNull] string hash, [NotNull] byte[] data)
        {
            var filePath = Path.Combine(this.ffcCacheDir, hash + ".ffc");
            // Two writers for one hash can both pass this early check, so it is repeated under the
            // lock before moving.
            if (File.Exists(filePath))
            {
                return false;
            }

            var tmpFilePath = Path.Combine(this.tmpDir, Path.GetRandomFileName());

            bool moved = false;
            try
            {
                Directory.CreateDirectory(this.tmpDir);

                // Writing everything to a temporary file first means no partly written file ever
                // appears under the final ".ffc" name.
                using (var ostream = File.Create(tmpFilePath))
                {
                    ostream.Write(data, 0, data.Length);
                }

                // Locking this instance orders moves between writers sharing this object only, not
                // across other instances or processes.
                lock (this)
                {
                    if (!File.Exists(filePath))
                    {
                        File.Move(tmpFilePath, filePath);
                        moved = true;
                    }
                }

                return moved;
            }
            finally
            {
                try
                {
                    // Cleanup errors are swallowed so they cannot replace the result or exception
                    // from the try block.
                    if (!moved && File.Exists(tmpFilePath))
                    {
                        File.Delete(tmpFilePath);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
