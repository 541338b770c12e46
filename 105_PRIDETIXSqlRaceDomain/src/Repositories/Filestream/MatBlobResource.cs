using System;
using System.Data.SQLite;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
    /// <summary>
    /// A filestream held as a blob in the DataBlobs table of a local file, read or written in one
    /// access mode. The data is laid out as in a filestream file.
    /// </summary>
    internal class MatBlobResource : FileStreamResourceBase
    {
        public MatBlobResource(Guid fileStreamGuid, SQLiteConnection sqliteConnection, bool isEncrypted, AccessMode accessMode, ISqliteBlobCache sqliteBlobCache, bool readOnlyDb, bool ownsConnection = false)
            : base(new SqliteBlobStream(fileStreamGuid, sqliteConnection, accessMode, sqliteBlobCache, readOnlyDb, ownsConnection), accessMode, isEncrypted)
        {
        }
    }
}
