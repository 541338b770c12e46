using System.Collections.Generic;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class FileSessionLoadRequestContext : ISessionLoadRequestContext
    {
        public FileSessionLoadRequestContext(string filePath, IEnumerable<SessionKey> associateSessionKeys = null)
        {
            FilePath = filePath;
            AssociateSessionKeys = associateSessionKeys;
        }

        public string FilePath { get; }

        /// <summary>
        /// The associated sessions to load with it; null for all.
        /// </summary>
        public IEnumerable<SessionKey> AssociateSessionKeys { get; }
    }
}
