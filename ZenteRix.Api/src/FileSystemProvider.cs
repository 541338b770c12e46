using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenteRix.Api
{
    public sealed class FileSystemProvider : IFileSystemProvider
    {
        private static readonly char[] Separators = { '\\', '/' };

        public string CombinePaths(string path1, string path2) => Path.Combine(path1, path2);

        public bool FileExists(string filePath) => File.Exists(filePath);

        public bool FolderExists(string folderPath) => Directory.Exists(folderPath);

        public void CreateFolder(string folderPath) => Directory.CreateDirectory(folderPath);

        public void DeleteFile(string filePath) => File.Delete(filePath);

        /// <summary>
        /// Deletes recursively, including everything inside the folder.
        /// </summary>
        public void DeleteFolder(string folderPath) => Directory.Delete(folderPath, true);

        /// <summary>
        /// Overwrites an existing destination file.
        /// </summary>
        public void CopyFile(string sourceFilePath, string destinationFilePath) => File.Copy(sourceFilePath, destinationFilePath, true);

        /// <summary>
        /// Returns false on an I/O error instead of throwing, and files already copied stay copied.
        /// Other exceptions, such as denied access, still propagate. All stops at the first
        /// subfolder that fails.
        /// </summary>
        public bool CopyFolder(string sourceFolderPath, string destinationFolderPath, DuplicateFileAction duplicateFileAction)
        {
            try
            {
                Directory.CreateDirectory(destinationFolderPath);
                foreach (var file in Directory.GetFiles(sourceFolderPath))
                {
                    var destination = Path.Combine(destinationFolderPath, Path.GetFileName(file));
                    // With Skip, existing files are left untouched; any other action overwrites
                    // them.
                    if (File.Exists(destination) && duplicateFileAction == DuplicateFileAction.Skip)
                    {
                        continue;
                    }

                    File.Copy(file, destination, true);
                }

                return Directory.GetDirectories(sourceFolderPath)
                                .All(folder => CopyFolder(folder, Path.Combine(destinationFolderPath, Path.GetFileName(folder)), duplicateFileAction));
            }
            catch (IOException)
            {
                return false;
            }
        }

        public IFileStreamAdapter OpenFileOrCreate(string filePath, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            var folder = Path.GetDirectoryName(filePath);
            // Open and Truncate need an existing file, so the folder is created only for modes
            // that can create one.
            if (fileMode != FileMode.Open && fileMode != FileMode.Truncate && !string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            return new FileStreamAdapter(new FileStream(filePath, fileMode, fileAccess, fileShare));
        }

        public Stream OpenRead(string filePath) => File.OpenRead(filePath);

        public Stream OpenFile(string filePath, FileMode fileMode, FileAccess fileAccess, FileShare fileShare) =>
            new FileStream(filePath, fileMode, fileAccess, fileShare);

        public bool CanWriteToFolder(string folderPath)
        {
            try
            {
                Directory.CreateDirectory(folderPath);
                var probe = Path.Combine(folderPath, Path.GetRandomFileName());
                // Creating a uniquely named file with DeleteOnClose tests write access without
                // leaving a file behind.
                new FileStream(probe, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1, FileOptions.DeleteOnClose).Dispose();
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void CreateTextFileWithContent(string filePath, string content)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }

            File.WriteAllText(filePath, content);
        }

        public string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        public string GetFileNameWithExtension(string path) => Path.GetFileName(path);

        public IEnumerable<string> GetFilesInFolder(string folderPath, string searchPattern, SearchOption searchOption) =>
            Directory.EnumerateFiles(folderPath, searchPattern, searchOption);

        public IEnumerable<FileInfo> EnumerateFilesByExtension(string folderPath, SearchOption searchOption, string extension) =>
            new DirectoryInfo(folderPath).EnumerateFiles("*" + extension, searchOption);

        public string GetExtension(string path) => Path.GetExtension(path);

        public DateTime GetFileLastWriteTime(string path) => File.GetLastWriteTime(path);

        public string ChangeExtension(string path, string extension) => Path.ChangeExtension(path, extension);

        public string[] ReadAllLinesInFile(string path)
        {
            try
            {
                return File.ReadAllLines(path);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // Returns null instead of throwing when the file cannot be read.
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the file opens for reading, otherwise the HResult of the failure.
        /// FileShare.ReadWrite lets the check pass while another process has the file open for
        /// writing.
        /// </summary>
        public int CanAccessFileInReadOnlyMode(string path)
        {
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    return 0;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return ex.HResult;
            }
        }

        /// <summary>
        /// The list is built here, so enumeration errors surface on this call rather than later.
        /// </summary>
        public IEnumerable<IFileSystemInfoAdapter> GetFiles(string folderPath, string extension, bool includeHidden, bool includeSystem, SearchOption searchOption) =>
            new DirectoryInfo(folderPath).EnumerateFiles("*" + extension, searchOption)
                .Where(f => Visible(f, includeHidden, includeSystem))
                .Select(f => new FileSystemInfoAdapter(f))
                .ToList();

        public IEnumerable<IFileSystemInfoAdapter> GetDirectories(string folderPath, bool includeHidden, bool includeSystem) =>
            new DirectoryInfo(folderPath).EnumerateDirectories()
                .Where(d => Visible(d, includeHidden, includeSystem))
                .Select(d => new FileSystemInfoAdapter(d))
                .ToList();

        public string RemoveTrailingSlash(string path)
        {
            var trimmed = path.TrimEnd(Separators);
            // Keeps a drive root's separator: "C:\" stays "C:\" while "C:\data\" becomes
            // "C:\data". A bare "C:" is returned unchanged.
            return trimmed.Length == 2 && trimmed[1] == ':' && path.Length > 2 ? path.Substring(0, 3) : trimmed;
        }

        /// <summary>
        /// Two leading separators of either kind, as in "\\server\share", mark a network path.
        /// </summary>
        public bool IsUnmappedNetworkPath(string path) =>
            path.Length > 2 && Separators.Contains(path[0]) && Separators.Contains(path[1]);

        public string[] GetPathAsStringArrayOfDirectoryNames(string path) => path.Split(Separators, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Joins the two leading separators with the first name, so "\\server\share" gives
        /// "\\server".
        /// </summary>
        public string GetServerElementOfNetworkPath(string path) => path.Substring(0, 2) + GetPathAsStringArrayOfDirectoryNames(path)[0];

        /// <summary>
        /// Hidden or system entries are dropped unless the matching include flag is set.
        /// </summary>
        private static bool Visible(FileSystemInfo info, bool includeHidden, bool includeSystem) =>
            (includeHidden || (info.Attributes & FileAttributes.Hidden) == 0) &&
            (includeSystem || (info.Attributes & FileAttributes.System) == 0);
    }
}
