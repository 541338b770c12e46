using System;
using System.Collections.Concurrent;
using System.Data.SQLite;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Interfaces;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
  /// <summary>
  /// Keeps readers open only for read-only databases. Row ids are cached for every database, keyed
  /// by filestream id.
  /// </summary>
  internal class SqliteBlobCache : ISqliteBlobCache
  {
    private bool _disposedValue;

    // Key is provided by filestreamId
    private ConcurrentDictionary<Guid, SqliteBlobReader> blobsDictionary = new ConcurrentDictionary<Guid, SqliteBlobReader>();

    // Key is provided by filestreamId
    // Cache the rowid of the datablob to improve performance when reading from Datablobs
    private ConcurrentDictionary<Guid, long> rowIdDictionary = new ConcurrentDictionary<Guid, long>();

    public SqliteBlobCache()
    {
    }

    /// <summary>
    /// Returns a blob for reading the specified filestreamGuid from a Datablobs table in a Sqlite Db.
    /// </summary>
    /// <param name="fileStreamGuid"></param>
    /// <param name="sqliteConnection"></param>
    /// <param name="readOnlyDb">Specified if the database is read only. If savings in the bulk import are written into the same db, then this is false.</param>
    /// <returns></returns>
    public SqliteBlobReader GetOrCreateBlob(Guid fileStreamGuid, SQLiteConnection sqliteConnection, bool readOnlyDb)
    {
      if (readOnlyDb)
      {
        // Readers for read-only databases are shared and stay open until the cache is disposed.
        // Writable databases get a fresh reader each call, and the caller must dispose it.
        return this.blobsDictionary.GetOrAdd(fileStreamGuid, key => new SqliteBlobReader(GetRowId(key, sqliteConnection), sqliteConnection, true));
      }
      else
      {
        return new SqliteBlobReader(GetRowId(fileStreamGuid, sqliteConnection), sqliteConnection, false);
      }
    }

    private long GetRowId(Guid fileStreamGuid, SQLiteConnection sqliteConnection)
    {
      // A cached row id is never refreshed, so it assumes the row for a guid does not move while
      // the cache lives.
      return this.rowIdDictionary.GetOrAdd(fileStreamGuid, key => SqliteBlobReader.GetRowId(key, sqliteConnection));
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!this._disposedValue)
      {
        if (disposing)
        {
          foreach (var blob in this.blobsDictionary.Values)
          {
            blob.Dispose();
          }

          // After dispose the dictionaries are null, so any further call throws
          // NullReferenceException.
          this.blobsDictionary = null;
          this.rowIdDictionary = null;
        }

        this._disposedValue = true;
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
