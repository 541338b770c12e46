/*
 * Lists the kinds of data a file stream index entry can refer to, each with an explicit value.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager
{
    internal enum FileStreamIndexEntryType
    {
        Periodic = 0,
        RowData = 1,
        Synchro = 2,
        SubSampledPeriodic = 3,
        EventData = 4,
        ScalarData = 5,
        CanData = 6
    }
}
