/*
 * Declares a mounted configuration with an identifier and an optional owner. It resolves to a
 * Configuration, or is emitted as a hash plus a buffer.
 */
using SELNEVO.Configuration;

namespace PRIDETIX.SqlRace.Domain.MountedSessions
{
    public interface IMountedConfiguration
    {
        string Identifier { get; }
        uint? OwnerId { get; }
        void AsFastConfiguration(out string hash, out byte[] fastConfigBuffer);
        Configuration Resolve();
    }
}
