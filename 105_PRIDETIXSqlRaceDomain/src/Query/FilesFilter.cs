using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Query
{
    /// <summary>
    /// Matches the sessions stored in any of the given files (paths compared without regard to
    /// case).
    /// </summary>
    public class FilesFilter : IFilter
    {
        private readonly HashSet<string> filePaths;

        public FilesFilter(IEnumerable<string> filePaths)
        {
            this.filePaths = new HashSet<string>(filePaths, StringComparer.OrdinalIgnoreCase);
        }

        public bool IsMatch(ISessionSummary sessionSummary)
        {
            return !string.IsNullOrEmpty(sessionSummary.FileSessionPath) && filePaths.Contains(sessionSummary.FileSessionPath);
        }

        public override string ToString() => $"Files: {string.Join(", ", filePaths.OrderBy(x => x))}";
    }
}
