/*
 * File-system operations for session files: cleaning file names, choosing a path that does not
 * collide with existing files, creating directories, reading parts of paths and moving files with
 * a success flag.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session
{
    internal interface IFileSystemService
    {
        string SanitiseFileName(string fileName);
        string GetNonCollidingFilePath(string directory, string fileName, string extension);
        void CreateDirectoryIfNotExists(string directoryPath);
        string GetDirectoryName(string filePath);
        bool FileExists(string filePath);
        bool TryMoveFile(string filePath, string newFilePath);
        string GetFileName(string filePath);
    }
}
