/*
 * Maps session keys to folders under root paths. Folders are added, found and removed per session,
 * either under a given root path or under one taken from a connection context. Initialise prepares
 * the mapper.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal interface IRootPathFolderMapperInternal : IRootPathFolderMapper
    {
        string AddSessionFolder(SessionKey sessionKey);

        string AddSessionFolder(SessionKey sessionKey, string rootPath);

        string Find(SessionKey sessionKey, string rootPath);

        string Find(SessionKey sessionKey, string rootPath, string fileName);
        string Find(DatabaseConnectionContext dbContext, SessionKey sessionKey);

        string Find(ConnectionContextBase context, SessionKey sessionKey);

        void Initialise();

        bool RemoveSessionFolder(SessionKey sessionKey, ConnectionContextBase context);

        bool RemoveSessionFolder(SessionKey sessionKey, string rootPath);
    }
}
