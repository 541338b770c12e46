using System;
using System.IO;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;

namespace ZenteRix.Plugins.Controls.Helpers
{
    public static class SnapshotFileHelper
    {
        /// <summary>
        /// How the file comes about: saved by the user from a display (Manual), a snapshot the user asked for, or a
        /// snapshot the display takes itself.
        /// </summary>
        public enum FileGenerationType
        {
            Manual,
            ManualSnapshotSave,
            Snapshot
        }

        /// <summary>
        /// A new file path in the documents folder's <paramref name="subFolder"/> (created when missing), named
        /// after the display type, the display title and the time; snapshots get a "Snapshot_" prefix. Null when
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

            var prefix = fileGenerationType == FileGenerationType.Manual ? string.Empty : "Snapshot_";
            var name = $"{prefix}{displayType}_{displayTitle}_{DateTime.Now:yyyyMMdd_HHmmss}";
            var invalid = Path.GetInvalidFileNameChars();
            name = new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
            return Path.Combine(folder, name + extension);
        }

        /// <summary>
        /// The snapshot file's full path from the snapshots folder joined with the file name the user gave ("folder\\name"):
        /// a file name that is itself a full path replaces the folder; with <see cref="SnapshotExportType.RelativeToApplication"/>
        /// a relative result is taken from the program's folder, else from the current folder.
        /// </summary>
        public static string ProvideAbsolutePath(string path, SnapshotExportType snapshotExportType)
        {
            var separator = Path.DirectorySeparatorChar;
            for (var i = path.IndexOf('\\'); i >= 0; i = path.IndexOf('\\', i + 1))
            {
                var rest = path.Substring(i + 1);
                if (rest.Length > 0 && IsFullPath(rest))
                {
                    path = rest;
                    break;
                }
            }

            path = path.Replace('\\', separator);
            if (!Path.IsPathRooted(path) && snapshotExportType == SnapshotExportType.RelativeToApplication)
            {
                path = Path.Combine(AppContext.BaseDirectory, path);
            }

            return Path.GetFullPath(path);
        }

        /// <summary>
        /// The file name with the extension of the format: ".xml" for XML, ".txt" for the others.
        /// </summary>
        public static string EnsureFilenameHasCorrectExtension(string fileName, SnapshotFileFormat snapshotFileFormat)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return fileName;
            }

            var extension = snapshotFileFormat == SnapshotFileFormat.Xml ? ".xml" : ".txt";
            return string.Equals(Path.GetExtension(fileName), extension, StringComparison.OrdinalIgnoreCase)
                ? fileName
                : Path.ChangeExtension(fileName, extension);
        }

        /// <summary>
        /// A drive path ("C:\\..."), a network path ("\\\\server...") or a path from the root ("/...").
        /// </summary>
        private static bool IsFullPath(string path)
        {
            return path[0] == '/' || (path.Length > 1 && path[0] == '\\' && path[1] == '\\') || (path.Length > 2 && char.IsLetter(path[0]) && path[1] == ':' && (path[2] == '\\' || path[2] == '/'));
        }
    }
}
