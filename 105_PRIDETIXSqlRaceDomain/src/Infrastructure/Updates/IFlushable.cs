
/*
 * Declares an item carrying a timestamp, a time range, data bytes and a GetBytes method that
 * returns a byte array.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Updates
{
    internal interface IFlushable
    {
        long Timestamp { get; }
        TimeRange TimeRange { get; }
        byte[] Data { get; }
        byte[] GetBytes();
    }
}
