using System;
using System.Data.SQLite;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
  /// <summary>
  /// Wraps a read-only SQLiteBlob over the Data column of one DataBlobs row.
  /// </summary>
  internal class SqliteBlobReader : IDisposable
  {
    private readonly SQLiteBlob blob;

    private bool _disposedValue;

    private readonly bool isCached;

    /// <summary>
    /// Returns the file blob in the Sqlite Datablob table for reading
    /// </summary>
    /// <param name="fileStreamGuid"></param>
    /// <param name="sqliteConnection"></param>
    /// <param name="isCached">True is this is stored in the cached blob list.</param>
    public SqliteBlobReader(Guid fileStreamGuid, SQLiteConnection sqliteConnection, bool isCached) : this(GetRowId(fileStreamGuid, sqliteConnection), sqliteConnection, isCached)
    {
    }

    /// <summary>
    /// Returns the file blob in the Sqlite Datablob table for reading
    /// </summary>
    /// <param name="rowId"></param>
    /// <param name="sqliteConnection"></param>
    /// <param name="isCached">True is this is stored in the cached blob list.</param>
    public SqliteBlobReader(long rowId, SQLiteConnection sqliteConnection, bool isCached)
    {
      // The final true opens the blob read-only.
      this.blob = SQLiteBlob.Create(sqliteConnection, "main", "DataBlobs", "Data", rowId, true);
      this.isCached = isCached;
    }

    public static long GetRowId(Guid fileStreamGuid, SQLiteConnection sqliteConnection)
    {
      using (var cmd = new SQLiteCommand("SELECT rowid FROM DataBlobs WHERE DataBlobGuid = @DataBlobGuid", sqliteConnection))
      {
        // The guid is bound as a string, so stored DataBlobGuid values must match its text form.
        cmd.Parameters.Add("DataBlobGuid", System.Data.DbType.String).Value = fileStreamGuid;

        var rowIDObj = cmd.ExecuteScalar();

        // A missing row means the filestream is not stored in this database, and this throws
        // instead of returning a sentinel.
        if (rowIDObj == null || rowIDObj == DBNull.Value)
        {
          // This file stream isn't saved in an Sqlite file
          throw new Exception("No row found");
        }

        return Convert.ToInt64(rowIDObj);
      }
    }

    public long GetCount()
    {
      return this.blob.GetCount();
    }

    public bool IsCached
    { 
      get 
      {
        return this.isCached; 
      }
    }

    /// <summary>
    /// SQLiteBlob.Read always writes from buffer index 0, so a non-zero offsetIntoBuffer goes
    /// through a temporary array first. The offset cast to int limits reads to the first 2 GB of
    /// the blob.
    /// </summary>
    public void Read(byte[] buffer, int bytesToRead, long offsetInFilestream, int offsetIntoBuffer)
    {
      if (offsetIntoBuffer > 0)
      {
        byte[] tempBuffer = new byte[bytesToRead];
        this.blob.Read(tempBuffer, bytesToRead, (int)offsetInFilestream);
        Array.Copy(tempBuffer, 0, buffer, offsetIntoBuffer, bytesToRead);
      }
      else
      {
        this.blob.Read(buffer, bytesToRead, (int)offsetInFilestream);
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!this._disposedValue)
      {
        if (disposing)
        {
          this.blob?.Dispose();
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
