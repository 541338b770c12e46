using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenteRix.Api
{
    public sealed class FileSystemProvider : IFileSystemProvider
    {
        public string CombinePaths(string path1, string path2) => Path.Combine(path1, path2);

        public bool FileExists(string filePath) => File.Exists(filePath);

        public bool FolderExists(string folderPath) => Directory.Exists(folderPath);

        public void CreateFolder(string folderPath) => Directory.CreateDirectory(folderPath);

        public void DeleteFile(string filePath) => File.Delete(filePath);

        public void DeleteFolder(string folderPath) => Directory.Delete(folderPath, true);

        public void CopyFile(string sourceFilePath, string destinationFilePath) => File.Copy(sourceFilePath, destinationFilePath, true);

        public bool CopyFolder(string sourceFolderPath, string destinationFolderPath, DuplicateFileAction duplicateFileAction)
        {
            try
            {
                Directory.CreateDirectory(destinationFolderPath);
                foreach (var file in Directory.GetFiles(sourceFolderPath))
                {
                    var destination = Path.Combine(destinationFolderPath, Path.GetFileName(file));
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
    }
}
