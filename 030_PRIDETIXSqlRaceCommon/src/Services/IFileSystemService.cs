/*
 * Public contract for path helpers: extracting file names, validating and splitting delimited path
 * lists, checking file existence, and showing a folder picker seeded with a default path.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Common.Services
{
	public interface IFileSystemService
    {
        string GetFileNameFromPath(string path);
        bool ValidatePath(IEnumerable<string> paths);
        IEnumerable<string> GetPathsFromPathString(string paths, char[] splitters);
        string OpenFolderDialog(string defaultPath);
        bool FileExists(string fileName);
    }
}
