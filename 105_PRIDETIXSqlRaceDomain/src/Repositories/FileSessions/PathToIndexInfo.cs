/*
 * Work item queued for one directory pass: the path, whether sub-folders are searched, and whether
 * associated file types are included.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.FileSessions;

internal struct PathToIndexInfo
{
    public PathToIndexInfo(string path, bool processSubFolders, bool processAssociated)
    {
        Path = path;
        ProcessAssociated = processAssociated;
        ProcessSubFolders = processSubFolders;
    }

    public string Path { get; set; }
        
    public bool ProcessAssociated { get; set; }

    public bool ProcessSubFolders { get; set; }
}
