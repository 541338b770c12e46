/*
 * Common base for the SQL Race DTOs: it holds a data type label, a timestamp, a data source and a
 * session key, and implements a guarded dispose that runs the Disposing hook.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

using System;
using Abstractions.Dto;

internal abstract class BaseSqlDto : ISqlRaceDto
{
    private bool disposed;

    protected BaseSqlDto(string dataType,
        long timestamp, string dataSource, string sessionKey)
    {
        this.DataType = dataType;
        this.Timestamp = timestamp;
        SessionKey = sessionKey;
        DataSource = dataSource;
    }

    public string DataType { get; }

    public long Timestamp { get; }

    public string SessionKey { get; }
    public string DataSource { get; }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Disposing runs before the flag is set, so a repeated Dispose does nothing once it has
    /// succeeded, while a throwing Disposing leaves the flag false and a later Dispose runs it
    /// again.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (this.disposed)
        {
            return;
        }

        Disposing();
        this.disposed = true;
    }

    /// <summary>
    /// Dispose any values that are stored here.
    /// </summary>
    protected virtual void Disposing()
    {
    }
}
