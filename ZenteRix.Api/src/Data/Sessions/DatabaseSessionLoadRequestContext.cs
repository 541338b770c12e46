using System.Collections.Generic;
using SELNEVO.Core;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class DatabaseSessionLoadRequestContext : ISessionLoadRequestContext
    {
        public DatabaseSessionLoadRequestContext(string connectionString, IEnumerable<SessionKey> associateSessionKeys = null)
        {
            ConnectionString = connectionString;
            AssociateSessionKeys = associateSessionKeys;
        }

        public string ConnectionString { get; }

        /// <summary>
        /// The associated sessions to load with it; null for all.
        /// </summary>
        public IEnumerable<SessionKey> AssociateSessionKeys { get; }
    }
}
