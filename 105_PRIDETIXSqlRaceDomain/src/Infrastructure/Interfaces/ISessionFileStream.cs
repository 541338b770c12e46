/*
 * Session file stream for writing: count bytes are written from an offset in a caller buffer, the
 * position and filestream info are exposed, and Close ends use.
 */
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ISessionFileStream
    {
        int SessionId { get; }
        FilestreamInfo FilestreamInfo { get; }
        long FileStreamPosition { get; }

        void Close();
        void FileStreamWrite(byte[] storage, int offsetInStorageArray, int count);
    }
}
