/*
 * Maps a session key plus a SQLite database path to a per-session path, with create, get, and
 * folder removal returning a bool.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Domain.Database
{
    internal interface ISqliteRootPathMapper
    {
        void CreatePathForSessionId(SessionKey sessionKey, string sqlitDbFullPath);
        string GetPathForSessionId(SessionKey sessionKey, string sqlitDbFullPath);
        bool RemoveSessionFolder(SessionKey sessionKey, string sqliteDbFullPath);
    }
}
