/*
 * Declares a page of samples with a time range and a sample size, read in a given direction.
 */
namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public interface IMountedDataPage
    {
        TimeRange TimeRange { get; }
        int SampleSize { get; }

        IMountedDataPageReader Read(ReadDirection direction);
    }
}
