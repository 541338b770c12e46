using System.Collections.Generic;
using System.IO;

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

        string GetDirectoryName(string path);

        string GetFileNameWithExtension(string path);

        IEnumerable<string> GetFilesInFolder(string folderPath, string searchPattern, SearchOption searchOption);

        IEnumerable<FileInfo> EnumerateFilesByExtension(string folderPath, SearchOption searchOption, string extension);
    }
}
