/*
 * Wraps static directory operations behind an instance and adds null-path checks. Paths that the
 * Windows shell reports as network paths are handled differently for existence checks and
 * creation: the call runs on a pool task, and the caller waits only a bounded time, falling back
 * to false or null. Extension-filtered listing builds a full list eagerly, either from one folder
 * or by a recursive walk that skips folders it may not read. Created directories are returned
 * wrapped through the injected factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.Common.Adapters
{
    internal class DirectoryAdapter : IDirectoryAdapter
    {
        /// <summary>
        /// Used by CreateDirectory to wrap the created folder's full path.
        /// </summary>
        private readonly IDirectoryInfoFactory directoryInfoFactory;

        public DirectoryAdapter(IDirectoryInfoFactory directoryInfoFactory)
        {
            this.directoryInfoFactory = directoryInfoFactory;
        }

        public IEnumerable<string> EnumerateFiles(string path)
        {
            if (path == null) { throw new ArgumentNullException("path"); }            
            return Directory.EnumerateFiles(path);
        }

        public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            return Directory.EnumerateFiles(path, searchPattern, searchOption);
        }

        /// <summary>
        /// Extensions are compared, ignoring case, with FileInfo.Extension, which keeps its leading
        /// dot: ".CSV" matches "data.csv", but "csv" matches nothing. A null path throws from the
        /// DirectoryInfo constructor rather than from the check here.
        /// </summary>
        public IEnumerable<FileInfo> EnumerateFilesByExtension(string path, SearchOption searchOption, params string[] extensions)
        {
            if (extensions == null) { throw new ArgumentNullException("extensions"); }

            var files = new List<FileInfo>();
            var directoryInfo = new DirectoryInfo(path);

            if (searchOption == SearchOption.TopDirectoryOnly)
            {
                // For a single folder, lack of access yields an empty list instead of an
                // exception.
                try
                {
                    files.AddRange(directoryInfo.GetFiles("*.*", searchOption).Where(f => extensions.Any(s => String.Equals(s, f.Extension, StringComparison.InvariantCultureIgnoreCase))));
                }
                catch (UnauthorizedAccessException)
                {

                }

                return files;
            }
            
            // Any other search option walks the whole tree through Scan.
            Scan(files, directoryInfo, extensions);

            return files;
        }

        /// <summary>
        /// Depth-first: the files of subfolders are added before the folder's own files. Each level
        /// has its own catch, so a folder that denies access is skipped while its siblings and
        /// parent are still scanned. If listing its subfolders is denied, its own files are skipped
        /// too.
        /// </summary>
        private void Scan(List<FileInfo> files, DirectoryInfo dir, params string[] extensions)
        {
            try
            {
                foreach (var subDir in dir.GetDirectories())
                {
                    Scan(files, subDir, extensions);
                }

                files.AddRange(dir.GetFiles("*.*", SearchOption.TopDirectoryOnly).Where(f => extensions.Any(s => String.Equals(s, f.Extension, StringComparison.InvariantCultureIgnoreCase))));
            }
            catch (UnauthorizedAccessException)
            {

            }
        }

        public bool Exists(string path)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            return DirectoryExists(path);
        }

        public IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            return Directory.EnumerateDirectories(path, searchPattern, searchOption);
        }

        public void CreateHiddenDirectory(string path)
        {
            if (path == null) { throw new ArgumentNullException("path"); }

            var info = Directory.CreateDirectory(path);
            // Replaces any attributes the folder had; this includes an existing folder, because
            // CreateDirectory returns one without error.
            info.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
        }

        /// <summary>
        /// A timeout of 0 means the 2000 ms default, and the timeout only matters for network
        /// paths. Returns null when a network creation times out or fails; local failures throw.
        /// </summary>
        public IDirectoryInfoAdapter CreateDirectory(string path, int timeoutMilliseconds = 0)
        {
            if (path == null) { throw new ArgumentNullException("path"); }

            var pathResult = Create(path, timeoutMilliseconds);
            return pathResult != null ? directoryInfoFactory.BuildDirectoryInfo(pathResult.FullName) : null;
        }

        public void Delete(string path, bool recursive)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            Directory.Delete(path, recursive);
        }

        public bool IsNetworkPath(string path)
        {
            if (path == null) { throw new ArgumentNullException("path"); }
            return PathIsNetworkPath(path);
        }

        [DllImport("shlwapi.dll")]
        private static extern bool PathIsNetworkPath(string pszPath);

        private static DirectoryInfo Create(string path, int timeoutMilliseconds)
        {
            if (PathIsNetworkPath(path))
            {
                // network drives may be slow to respond to the create request so use a thread here to 
                // avoid blocking the main thread
                Task<DirectoryInfo> task = CreateFolder(path);
                // Wait returns false on timeout, which gives null while the task may still finish
                // in the background; task.Result is null when the task caught an error.
                return task.Wait(TimeSpan.FromMilliseconds(timeoutMilliseconds == 0 ? 2000 : timeoutMilliseconds)) ? task.Result : null;
            } 
            
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Create a folder using a background task
        /// </summary>
        /// <param name="checkPath">path to create</param>
        /// <returns>folder information</returns>
        private static Task<DirectoryInfo> CreateFolder(string checkPath)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    return Directory.CreateDirectory(checkPath);
                }
                catch (Exception error)
                {
                    // The error is logged and turned into a null result instead of faulting the
                    // task, so reading Result gives null rather than throwing.
                    Log.Error(error, error.Message);
                }
               
                return null;
            });
        }

        private static bool DirectoryExists(string path)
        {
            if (PathIsNetworkPath(path))
            {
                // network drives may be slow to respond to the exist request so use a thread here to 
                // avoid blocking the main thread
                Task<bool[]> task = DoCheckExists(path);
                // Network checks wait a fixed 2000 ms, and a timeout counts as the folder not
                // existing. WhenAll over one task gives a one-element array, hence index 0.
                return task.Wait(TimeSpan.FromMilliseconds(2000)) && task.Result[0];
            }
                
            return Directory.Exists(path);
        }

        private static Task<bool[]> DoCheckExists(string checkPath)
        {
            var exists = new List<Task<bool>> { CheckFolderExists(checkPath) };
            var tasks = exists.ToArray();
            return Task.WhenAll(tasks);
        }

        private static Task<bool> CheckFolderExists(string checkPath)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    return Directory.Exists(checkPath);
                }
                catch (Exception error)
                {
                    // Any error is logged and reported as the folder not existing.
                    Log.Error(error, error.Message);
                }

                return false;
            });
        }
    }
}
