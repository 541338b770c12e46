/*
 * Seven channel data source kinds, valued 0 (Periodic) through 6 (CanData) in declaration order.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum ChannelDataSourceType
{
    Periodic,
    RowData,
    Synchro,
    SubSampledPeriodic,
    EventData,
    ScalarData,
    CanData
}
