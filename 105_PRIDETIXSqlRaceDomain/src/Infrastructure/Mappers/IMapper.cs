namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    /// <summary>
    /// A mapper is used to help the parameter data access map distance to time or vice versa
    /// </summary>
    public interface IMapper
    {
        /// <summary>
        /// Gives the mapped value, such as distance, at a timestamp.
        /// </summary>
        double GetValue(long timestamp);

        /// <summary>
        /// The inverse of GetValue.
        /// </summary>
        long GetTimestamp(double value);
    }
}
