/*
 * Identifies which of two data calls, GetNextData or GetSamples, a timing belongs to.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Performance
{
    internal enum TimingSource
    {
        GetNextData = 0,
        GetSamples = 1
    }
}
