/*
 * Wraps an existing session context, copying its connection, session and read settings and adding
 * a file path. The context key is computed once at construction from the connection string,
 * session key and session id.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders
{
    using SELNEVO.Core;

    internal class FileSessionContext : ISessionContext
    {
        private readonly string contextKey;

        public FileSessionContext(ISessionContext sessionContext, string filePath)
        {
            ConnectionContext = sessionContext.ConnectionContext;
            ConnectionString = sessionContext.ConnectionString;
            FilePath = filePath;
            IsReadonly = sessionContext.IsReadonly;
            MinimumVersionToRead = sessionContext.MinimumVersionToRead;
            SessionId = sessionContext.SessionId;
            SessionKey = sessionContext.SessionKey;

            // Parts are joined without separators and FilePath is left out, so this context finds
            // the same entry as its source context in key-based lookups such as the combined
            // reader's dictionary.
            contextKey = ConnectionString + SessionKey + SessionId;
        }
        public ConnectionContextBase ConnectionContext { get; }

        public string ConnectionString { get; }

        public string FilePath { get; }

        public bool IsReadonly { get; }

        public string MinimumVersionToRead { get; }

        public int SessionId { get; }

        public SessionKey SessionKey { get; }

        public string GetContextKey()
        {
            return contextKey;
        }
    }
}
