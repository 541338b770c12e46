/*
 * Wraps System.IO file and directory calls used for session files. It adds Windows-safe name
 * cleaning, a search for an unused path by numbered suffix, and a move that logs and returns false
 * instead of throwing.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Session;

internal class FileSystemService : IFileSystemService
{
    public const string Ssn2Extension = ".ssn2";
    public const string Ssn2TempExtension = ".ssn2-partial";

    /// <summary>
    /// Each of these nine characters is replaced by an underscore, whatever the host system.
    /// </summary>
    private static readonly char[] WindowsInvalidFileNameChars = new char[]
    { '"', '<', '>', '|', ':', '*', '?', '\\', '/' };

    private readonly ILogger logger;

    public FileSystemService(ILogger logger)
    {
        this.logger = logger;
    }
    public void CreateDirectoryIfNotExists(string directoryPath)
    {
        if (!Directory.Exists(directoryPath))
        {
            Directory.CreateDirectory(directoryPath);
        }
    }

    public bool FileExists(string filePath)
    {
        return File.Exists(filePath);
    }

    public string GetDirectoryName(string filePath)
    {
        // Path.GetDirectoryName returns null for a root path, and that becomes an empty string
        // here.
        return Path.GetDirectoryName(filePath) ?? string.Empty;
    }

    public string GetFileName(string filePath)
    {
        return Path.GetFileName(filePath);
    }

    public string GetNonCollidingFilePath(string directory, string fileName, string extension)
    {
        var candidateFilePath = Path.Combine(directory, fileName + extension);
        var counter = 1;

        // Suffixes start at 1. With run.ssn2-partial and run_1.ssn2-partial present, the result is
        // run_2.ssn2-partial. Only files are checked, not directories.
        while (File.Exists(candidateFilePath))
        {
            candidateFilePath = Path.Combine(directory, $"{fileName}_{counter}{extension}");
            counter++;
        }

        return candidateFilePath;
    }

    public string SanitiseFileName(string fileName)
    {
        var sanitised = WindowsInvalidFileNameChars
            .Aggregate(fileName, (current, invalidChar) => current.Replace(invalidChar, '_'));

        // An empty or whitespace-only result becomes "Untitled", and "a:b" becomes "a_b".
        return string.IsNullOrWhiteSpace(sanitised) ? "Untitled" : sanitised;
    }

    public bool TryMoveFile(string filePath, string newFilePath)
    {
        try
        {
            File.Move(filePath, newFilePath);
            return true;
        }
        catch (Exception exception)
        {
            // Any exception, including a missing source or an existing target, is logged with its
            // message only and reported as false.
            logger.Error($"Failed to move file from {filePath} to {newFilePath}. Exception: {exception.Message}");
            return false;
        }
    }
}
