/*
 * A disposable writer to a file stream: it writes byte-array slices or stream data, reports its
 * current position and can flush.
 */
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Cache;

internal interface IFilestreamWriter : IDisposable
{
    FileStreamInfo FileStreamInfo { get; }

    long FileStreamPosition { get; }

    void FileStreamWrite(byte[] storage, int offsetInStorageArray, int count);

    void FileStreamWrite(Stream stream, long dataLength);

    void Flush();
}
