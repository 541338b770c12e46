using System.Collections.Generic;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class FileSessionLoadRequestContext : ISessionLoadRequestContext
    {
        public FileSessionLoadRequestContext(string filePath, IEnumerable<string> associateFilePaths = null)
        {
            FilePath = filePath;
            AssociateFilePaths = associateFilePaths;
        }

        public string FilePath { get; }

        /// <summary>
        /// The files of the associated sessions to load with it; null for all.
        /// </summary>
        public IEnumerable<string> AssociateFilePaths { get; }
    }
}
