using System;
using System.IO;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Controls.Helpers
{
    public static class SnapshotFileHelper
    {
        /// <summary>
        /// How the file comes about: saved by the user from a display (Manual), or a snapshot the user asked for.
        /// </summary>
        public enum FileGenerationType
        {
            Manual,
            ManualSnapshotSave
        }

        /// <summary>
        /// A new file path in the documents folder's <paramref name="subFolder"/> (created when missing), named
        /// after the display type, the display title and the time; snapshots get a "Snapshot" prefix. Null when
        /// the folder cannot be made; the failure is logged, and shown on the status bar when
        /// <paramref name="reportErrors"/> is set.
        /// </summary>
        public static string GenerateFileName(ILogger logger, ISignalBus signalBus, string displayType, string displayTitle,
            string subFolder, string extension, FileGenerationType fileGenerationType, bool reportErrors = false)
        {
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var folder = documents + subFolder.Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                var message = $"Cannot create the snapshot folder {folder}: {ex.Message}";
                if (reportErrors)
                {
                    LogAndStatusBarHelper.LogMessageAndUpdateStatusBar(logger, signalBus, message, message, true);
                }
                else
                {
                    logger.Error(message, ex);
                }

                return null;
            }

            var prefix = fileGenerationType == FileGenerationType.ManualSnapshotSave ? "Snapshot_" : string.Empty;
            var name = $"{prefix}{displayType}_{displayTitle}_{DateTime.Now:yyyyMMdd_HHmmss}";
            var invalid = Path.GetInvalidFileNameChars();
            name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return Path.Combine(folder, name + extension);
        }
    }
}
