/*
 * Where channel data comes from, numbered 0 to 3 starting at Periodic.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
   
    public enum ChannelDataSourceType : int
    {
        Periodic = 0,
        RowData,
        Synchro,
        Unknown,
    }
}
