using System.Collections.Generic;
using System.IO;

using System;

namespace ZenteRix.Api
{
    /// <summary>
    /// The file system as the program uses it.
    /// </summary>
    public interface IFileSystemProvider
    {
        string CombinePaths(string path1, string path2);

        bool FileExists(string filePath);

        bool FolderExists(string folderPath);

        void CreateFolder(string folderPath);

        void DeleteFile(string filePath);

        void DeleteFolder(string folderPath);

        void CopyFile(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Copies a folder with its sub-folders; false when a file could not be copied.
        /// </summary>
        bool CopyFolder(string sourceFolderPath, string destinationFolderPath, DuplicateFileAction duplicateFileAction);

        void CreateTextFileWithContent(string filePath, string content);

        /// <summary>
        /// Opens the file in the mode given (creating its folder when the mode may create the file).
        /// </summary>
        IFileStreamAdapter OpenFileOrCreate(string filePath, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);

        /// <summary>
        /// Opens the file for reading (the caller disposes the stream); throws when it cannot be read.
        /// </summary>
        Stream OpenRead(string filePath);

        /// <summary>
        /// Opens the file in the mode given (a FileStream; the caller disposes it).
        /// </summary>
        Stream OpenFile(string filePath, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);

        /// <summary>
        /// Whether a file can be written in the folder (it is created when missing).
        /// </summary>
        bool CanWriteToFolder(string folderPath);

        string GetDirectoryName(string path);

        string GetFileNameWithExtension(string path);

        IEnumerable<string> GetFilesInFolder(string folderPath, string searchPattern, SearchOption searchOption);

        IEnumerable<FileInfo> EnumerateFilesByExtension(string folderPath, SearchOption searchOption, string extension);

        string GetExtension(string path);

        DateTime GetFileLastWriteTime(string path);

        string ChangeExtension(string path, string extension);

        /// <summary>
        /// The file's lines; null when it cannot be read.
        /// </summary>
        string[] ReadAllLinesInFile(string path);

        /// <summary>
        /// 0 when the file can be opened for reading, else the error code of the failure.
        /// </summary>
        int CanAccessFileInReadOnlyMode(string path);

        /// <summary>
        /// The files of the folder with the extension; hidden and system files are left out unless asked for.
        /// </summary>
        IEnumerable<IFileSystemInfoAdapter> GetFiles(string folderPath, string extension, bool includeHidden, bool includeSystem, SearchOption searchOption);

        /// <summary>
        /// The folder's subfolders; hidden and system folders are left out unless asked for.
        /// </summary>
        IEnumerable<IFileSystemInfoAdapter> GetDirectories(string folderPath, bool includeHidden, bool includeSystem);

        /// <summary>
        /// The path without its trailing separators; a drive root keeps its one (C:\).
        /// </summary>
        string RemoveTrailingSlash(string path);

        /// <summary>
        /// Whether the path is a network path of its own (\\server\share\...), not one reached through a mapped drive.
        /// </summary>
        bool IsUnmappedNetworkPath(string path);

        /// <summary>
        /// The path's parts, from its drive or server down to its last folder.
        /// </summary>
        string[] GetPathAsStringArrayOfDirectoryNames(string path);

        /// <summary>
        /// The server of a network path with its leading separators (\\server).
        /// </summary>
        string GetServerElementOfNetworkPath(string path);
    }
}
