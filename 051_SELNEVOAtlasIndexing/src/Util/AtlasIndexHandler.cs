/*
 * Keeps an in-memory index in step with a file that another process rewrites. A watcher on the
 * file's folder requests a new read whenever that file is written, created or renamed into place.
 * ReadIndex then loads it, retrying briefly while the file is busy.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;

using SELNEVO.Atlas.Indexing;
using SELNEVO.Atlas.Indexing.Util;
using SELNEVO.Indexing.Interfaces;
using SELNEVO.Indexing.Util;

namespace SELNEVO.Atlas.Indexing.Util
{
    public sealed class AtlasIndexHandler : IndexHandler
    {
        private const int NUM_READ_RETRIES = 5;
        private const int READ_BACKOFF_TIME_MS = 50;

        readonly string path;
        readonly FileSystemWatcher watcher;

        public AtlasIndexHandler(string path) :
                    base(new AtlasIndexFactory(path, new string[0]))
        {
            this.path = path;

            var dir = Path.GetDirectoryName(path);
            // The watcher's Path must name an existing folder, so the folder is created first;
            // this does nothing if it already exists.
            Directory.CreateDirectory(dir);

            watcher = new FileSystemWatcher();
            watcher.Path = dir;
            // Last-write and file-name changes are watched; the scheduler replaces the file by delete and
            // move, which surfaces as a create or rename in this folder.
            watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName;
            watcher.Changed += OnIndexChanged;
            watcher.Created += OnIndexChanged;
            watcher.Renamed += OnIndexChanged;
            watcher.EnableRaisingEvents = true;

            // Requests a first read at once instead of waiting for a file event.
            base.SetReadPending();
        }

        private void OnIndexChanged(Object source, FileSystemEventArgs e)
        {
            // Events for other files in the folder are ignored, and the name match is
            // case-sensitive.
            if (e.Name == Path.GetFileName(path) && e.ChangeType != WatcherChangeTypes.Deleted)
            {
                base.SetReadPending();
            }
        }

        /// <summary>
        /// Catch order matters here. FileNotFoundException and DirectoryNotFoundException derive
        /// from IOException, so they are caught first and stop the loop. Other IOExceptions, such
        /// as a locked file, retry up to five times, 50 ms apart.
        /// </summary>
        protected override Boolean ReadIndex(IIndex newIndex)
        {
            for (int i = 0; i < NUM_READ_RETRIES; i++)
            {
                try
                {
                    newIndex.Read();
                    return true;
                }
                catch (FileNotFoundException) { break; }
                catch (DirectoryNotFoundException) { break; }
                catch (UnauthorizedAccessException) { break; }
                catch (InvalidOperationException) { break; }
                catch (XmlException) { break; }
                catch (SerializationException) { break; }
                catch (IOException)
                {
                    Thread.Sleep(READ_BACKOFF_TIME_MS);
                }
            }
            return false;
        }

        public override void Dispose()
        {
            // Handlers are detached before the watcher is disposed, so later file events no longer
            // request reads.
            watcher.Changed -= OnIndexChanged;
            watcher.Created -= OnIndexChanged;
            watcher.Renamed -= OnIndexChanged;
            watcher.Dispose();
            base.Dispose();
        }
    }
}
