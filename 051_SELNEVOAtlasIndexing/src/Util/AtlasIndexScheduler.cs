/*
 * Decides when the index file is due for rebuilding and rebuilds it. The next refresh is the
 * file's last write time plus the interval. A refresh builds an index from the root paths into a
 * temporary file, moves it over the target, and grants everyone read access.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;

using SELNEVO.Indexing.Interfaces;
using SELNEVO.Indexing.Util;

namespace SELNEVO.Atlas.Indexing.Util
{
    public sealed class AtlasIndexScheduler : IndexScheduler
    {
        private const int NUM_WRITE_RETRIES = 5;
        private const int WRITE_BACKOFF_TIME_MS = 50;

        private const int NUM_READ_RETRIES = 5;
        private const int READ_BACKOFF_TIME_MS = 50;

        private readonly String path;
        private readonly String[] rootPaths;
        private readonly Int32 millisecondsInterval;

        public AtlasIndexScheduler(String path, String[] rootPaths, Int32 millisecondsInterval) : base()
        {
            this.path = path;
            this.rootPaths = rootPaths;
            this.millisecondsInterval = millisecondsInterval;

            base.SetReschedulePending();
        }

        /// <summary>
        /// The file must read successfully before its age counts. For example, a file written at
        /// 08:00 UTC with a 24-hour interval is next due at 08:00 the following day.
        /// </summary>
        protected override DateTime GetNextRefreshUtc()
        {
            AtlasIndex index = new AtlasIndex(path, rootPaths);
            for (int i = 0; i < NUM_READ_RETRIES; i++)
            {
                try
                {
                    index.Read();
                    var dateTime = new FileInfo(path).LastWriteTimeUtc;
                    return dateTime.AddMilliseconds(millisecondsInterval);
                }
                catch (FileNotFoundException) { break;}
                catch (DirectoryNotFoundException) { break; }
                catch (InvalidOperationException) { break; }
                catch (XmlException) { break; }
                catch (SerializationException) { break; }
                catch (IOException)
                {
                    Thread.Sleep(READ_BACKOFF_TIME_MS);
                }
            }
            // A missing or unreadable index, or one still locked after five tries, makes the
            // refresh due now.
            return DateTime.UtcNow;
        }

        protected override void RefreshIndex()
        {
            // The index is fully built and written to a temp file first, so the target is replaced
            // only by a finished file.
            var tmpFilePath = Path.GetTempFileName();

            AtlasIndex index = new AtlasIndex(tmpFilePath, rootPaths);
            index.Build();
            index.Write();

            for (int i = 0; i < NUM_WRITE_RETRIES; i++)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // File.Move fails if the destination exists, so the old file is deleted first;
                    // Delete does not throw when the file is absent.
                    File.Delete(path);
                    File.Move(tmpFilePath, path);
                    SetFullAccessPermissions(path);
                }
                catch (IOException)
                {
                    Thread.Sleep(WRITE_BACKOFF_TIME_MS);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Adds an allow rule that gives the Everyone group read and execute rights on the moved
        /// file, so other users' processes can open it.
        /// </summary>
        private void SetFullAccessPermissions(String path)
        {
            var dInfo = new DirectoryInfo(path);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                FileSystemRights.ReadAndExecute,
                InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                PropagationFlags.NoPropagateInherit,
                AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
        }
    }
}
