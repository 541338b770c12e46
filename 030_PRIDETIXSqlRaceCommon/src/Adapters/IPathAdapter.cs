/*
 * Contract for path-string operations: combining, taking the directory, name or extension,
 * computing and splitting relative paths, comparing two paths, and getting a temporary file name.
 */
namespace PRIDETIX.SqlRace.Common.Adapters
{
	internal interface IPathAdapter
    {
        string Combine(params string[] paths);
        string GetDirectoryName(string path);
        string GetExtension(string path);
        string GetFileName(string path);
        string GetFileNameWithoutExtension(string filePath);
        string GetRelativePath(string fromFolder, string toFolder);
        string GetTempFileName();
        string[] SplitRelativePath(string folderPath);
	    bool PathsAreEquals(string path1, string path2);
    }
}
