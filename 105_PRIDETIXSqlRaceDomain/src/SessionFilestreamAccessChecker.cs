/*
 * Decides whether a session's filestream storage can be reached over a given connection. Only a
 * DatabaseConnectionContext is actually tested, using its connection string and root path, and
 * checkReadOnly is passed through unchanged.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain
{
    internal class SessionFilestreamAccessChecker : ISessionFilestreamAccessChecker
    {
        private readonly IFileStreamAdapter fileStreamAdapter;
        private readonly IRootPathFolderMapperInternal rootPathFolderMapper;

        public SessionFilestreamAccessChecker(IRootPathFolderMapperInternal rootPathFolderMapper,
            IFileStreamAdapter fileStreamAdapter)
        {
            this.fileStreamAdapter = fileStreamAdapter;
            this.rootPathFolderMapper = rootPathFolderMapper;
        }
        

        public bool HasAccessToFileStreamForSession(ConnectionContextBase connectionContext, SessionKey sessionKey, bool checkReadOnly)
        {
            var context = connectionContext as DatabaseConnectionContext;
            if (context == null)
            {
                // Any other context type, and a null context (since "as" yields null), is reported
                // as accessible without any test.
                return true;
            }

            return DatabaseConnectionManager.TestFilestreamAccess(context.ConnectionString, context.RootPath, checkReadOnly);
        }
    }
}
