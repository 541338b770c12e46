/*
 * Per-session cache of SQLite blob readers keyed by filestream guid, which creates a reader on a
 * miss using the given connection.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Interfaces;
using System.Data.SQLite;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    internal interface ISqliteBlobCache : IDisposable, ISessionSpecific
    {
        SqliteBlobReader GetOrCreateBlob(Guid fileStreamGuid, SQLiteConnection sqliteConnection, bool readOnlyDb);
    }
}
