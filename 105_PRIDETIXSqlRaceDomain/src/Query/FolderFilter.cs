using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Query
{
    /// <summary>
    /// Matches the sessions stored in files directly in the folder, or anywhere under it when sub
    /// folders are included (paths compared without regard to case).
    /// </summary>
    public class FolderFilter : IFilter
    {
        public FolderFilter(string folder, bool includeSubFolders)
        {
            Folder = folder.TrimEnd('\\', '/');
            IncludeSubFolders = includeSubFolders;
        }

        public string Folder { get; }

        public bool IncludeSubFolders { get; }

        public bool IsMatch(ISessionSummary sessionSummary)
        {
            var directory = Path.GetDirectoryName(sessionSummary.FileSessionPath ?? string.Empty)?.TrimEnd('\\', '/');
            if (string.IsNullOrEmpty(directory))
            {
                return false;
            }

            return string.Equals(directory, Folder, StringComparison.OrdinalIgnoreCase)
                   || (IncludeSubFolders && directory.StartsWith(Folder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                   || (IncludeSubFolders && directory.StartsWith(Folder + '\\', StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString() => $"Folder: {Folder}, IncludeSubFolders: {IncludeSubFolders}";
    }
}
