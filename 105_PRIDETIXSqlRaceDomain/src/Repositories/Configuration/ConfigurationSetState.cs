/*
 * The flag values 1, 2 and 4 can be combined, and Unknown is 0.
 */
namespace PRIDETIX.SqlRace.Domain.Repositories.Configuration
{
    [System.Flags]
    internal enum ConfigurationSetState
    {
        Unknown = 0,
        Exists = 1,
        FileUnavailable = 2,
        NoDatabaseRecord = 4
    }
}
