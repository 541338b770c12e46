/*
 * Kinds of data stored under a root path. The explicit values from 0 to 7 fix each member's
 * number.
 */
#pragma warning disable CS1591

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{

    public enum RootPathType
    {
        ChannelData = 0,
        Ssn = 1,
        ConfigurationSet = 2,
        SessionDataItem = 3,
        ConstantDataItem = 4,
        LapDataItem = 5,
        Markers = 6,
        EventData = 7
    }
}
