/*
 * Wraps static file calls behind an instance and adds three waiting helpers. One is an existence
 * check that runs on a pool task and gives up after 2000 ms. Another is a blocking wait that polls
 * until the file opens for reading or a timeout passes. The third is an asynchronous wait that
 * retries once a second.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    [ExcludeFromCodeCoverage]
    internal class FileAdapter : IFileAdapter
    {
        public void Delete(string filePath)
        {
            File.Delete(filePath);
        }

        public bool Exists(string fullPath)
        {
            return File.Exists(fullPath);
        }

        /// <summary>
        /// Returns false when the check takes over 2000 ms or throws, even if the file exists.
        /// </summary>
        public bool ExistsWithTimeout(string fullPath)
        {
            return FileExists(fullPath);
        }

        public long GetFileLength(string path)
        {
            return new FileInfo(path).Length;
        }

        public DateTime GetLastWriteTime(string path)
        {
            return File.GetLastWriteTime(path);
        }

        public Stream Open(string path, FileMode mode)
        {
            return File.Open(path, mode);
        }

        public Stream Open(string path, FileMode mode, FileAccess fileAccess, FileShare fileShare)
        {
            return File.Open(path, mode, fileAccess, fileShare);
        }

        public Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        public string[] ReadAllLines(string path)
        {
            return File.ReadAllLines(path);
        }

        public bool WaitUntilFileIsReadable(string filePath, int timeoutMs)
        {
            // SpinUntil polls FileIsReadable until it returns true or timeoutMs passes, and
            // returns whether the file became readable in time.
            return SpinWait.SpinUntil(() => FileIsReadable(filePath), TimeSpan.FromMilliseconds(timeoutMs));
        }

        /// <summary>
        /// Has no timeout: it keeps retrying as long as opening throws IOException, and stops with
        /// false when the file is missing or access is denied.
        /// </summary>
        public static async Task<bool> WaitUntilFileIsReadable(string filePath)
        {
            while (true)
            {
                try
                {
                    if (!File.Exists(filePath)) 
                    { 
                        return false; 
                    }

                    using (File.OpenRead(filePath))
                    {
                        break;
                    }
                }
                catch (IOException)
                {
                    // Waits 1000 ms before the next attempt to open the file.
                    await Task.Delay(1000);
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
            }

            return true;
        }

        private static Task<bool> CheckFileExists(string checkPath)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    return File.Exists(checkPath);
                }
                catch (Exception error)
                {
                    Log.Error(error, error.Message);
                }

                return false;
            });
        }

        private static Task<bool[]> DoCheckExists(string checkPath)
        {
            var exists = new[] { CheckFileExists(checkPath) };
            return Task.WhenAll(exists);
        }
        
        private static bool FileExists(string path)
        {
            // network drives may be slow to respond to the exist request so use a thread here to 
            // avoid blocking the main thread
            Task<bool[]> task = DoCheckExists(path);
            // The 2000 ms limit applies to local paths as well; WhenAll over one task gives a
            // one-element array.
            return task.Wait(TimeSpan.FromMilliseconds(2000)) && task.Result[0];
        }    

        private static bool FileIsReadable(string filePath)
        {
            try
            {
                using (File.OpenRead(filePath))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                // The check is for the exact type, so IOException subclasses such as
                // FileNotFoundException are rethrown along with all other errors. Only a plain
                // IOException, such as a sharing violation, counts as not yet readable.
                if (e.GetType() != typeof(IOException)) { throw; }
                return false;
            }
        }
    }
}
