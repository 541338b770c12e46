using PRIDETIX.SqlRace.Enumerators;


namespace PRIDETIX.SqlRace.Domain.Extensions
{
    internal static class ChannelDataSourceTypeExtensions
    {
        /// <summary>
        /// Whether or not data is measured or calculated at a constant rate.
        /// </summary>
        public static bool IsPeriodic(this ChannelDataSourceType channelDataSourceType) => channelDataSourceType switch
        {
            ChannelDataSourceType.Periodic or ChannelDataSourceType.SubSampledPeriodic => true,
            _ => false
        };
    }
}
