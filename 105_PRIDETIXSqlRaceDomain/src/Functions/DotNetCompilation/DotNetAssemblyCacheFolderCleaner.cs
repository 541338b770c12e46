/*
 * Keeps the compiled-assembly cache folder from growing by deleting files that were not marked as
 * used since the previous cleanup. MarkAsUsed records a path. CleanUp compares the folder's files
 * with those marks, clears the marks, and deletes the unmarked files. A file therefore survives
 * only if it is marked again between two cleanups. The marked set is shared between callers and
 * guarded by a lock on itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal class DotNetAssemblyCacheFolderCleaner : IDotNetAssemblyCacheFolderCleaner
    {
        private readonly IDirectoryAdapter directoryAdapter;
        private readonly IFileAdapter fileAdapter;
        /// <summary>
        /// Holds the paths marked since the last cleanup. The comparison is by exact,
        /// case-sensitive string, so marked paths must have the same form that EnumerateFiles
        /// returns.
        /// </summary>
        private readonly HashSet<string> filenames;
        private readonly ISqlRaceEnvironmentInfoProvider sqlRaceEnvironmentInfoProvider;

        public DotNetAssemblyCacheFolderCleaner(
            ISqlRaceEnvironmentInfoProvider sqlRaceEnvironmentInfoProvider, 
            IDirectoryAdapter directoryAdapter,
            IFileAdapter fileAdapter)
        {
            this.sqlRaceEnvironmentInfoProvider = sqlRaceEnvironmentInfoProvider;
            this.directoryAdapter = directoryAdapter;
            this.fileAdapter = fileAdapter;
            filenames = new HashSet<string>();
        }

        public void CleanUp()
        {
            var dotNetAssemblyCacheFolder = sqlRaceEnvironmentInfoProvider.DotNetAssemblyCacheFolder;
            if (directoryAdapter.Exists(dotNetAssemblyCacheFolder))
            {
                var assembliesInCache = directoryAdapter.EnumerateFiles(dotNetAssemblyCacheFolder);
                string[] assembliesToClean;

                // Choosing the files and clearing the set happen under one lock, so no mark can
                // slip in between the two steps.
                lock (filenames)
                {
                    assembliesToClean = assembliesInCache
                        .Where(assembly => !filenames.Contains(assembly))
                        .ToArray();

                    filenames.Clear();
                }

                // Deletion runs outside the lock. A failure on one file is logged, and the
                // remaining files are still tried.
                foreach (var filename in assembliesToClean)
                {
                    try
                    {
                        DeleteFile(filename);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex, "Failed to clean up a cached assembly file - {0}", filename);
                    }
                }
            }
        }

        public void MarkAsUsed(string filename)
        {
            lock (filenames)
            {
                filenames.Add(filename);
            }
        }

        /// <summary>
        /// Deletes the file, then retries while it still exists, spinning briefly before each
        /// attempt. The retries stop once the spin wait would start yielding, which bounds their
        /// number. Failures during the retries are logged and retried, while a failure in the first
        /// delete propagates to CleanUp's handler.
        /// </summary>
        private void DeleteFile(string filename)
        {
            if (fileAdapter.ExistsWithTimeout(filename))
            {
                fileAdapter.Delete(filename);
            }

            //Due to an apparent race condition in .NET's file deletion when dealing with many files in a loop, the file might still exist
            if (fileAdapter.ExistsWithTimeout(filename))
            {
                var spinWait = new System.Threading.SpinWait();

                // Keeps retrying until the file no longer exists or the spin wait would start yielding.
                do
                {
                    try
                    {
                        spinWait.SpinOnce();
                        fileAdapter.Delete(filename);
                    }
                    catch (Exception ex)
                    {
                        Log.Warn(ex, "Failed to delete no longer used cached assembly file");
                    }
                }
                while (fileAdapter.ExistsWithTimeout(filename) && !spinWait.NextSpinWillYield);
            }
        }
    }
}
