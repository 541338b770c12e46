/*
 * Declares a reader advanced with Next that copies timestamps into long arrays and raw sample
 * bytes into a buffer at an offset.
 */
namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public interface IMountedDataPageReader
    {
        bool Next();
        int Count { get; }

        void CopyTimestamps(long[] buffer);

        int CopyRawSamples(byte[] buffer, int offset, int samples);
    }
}
