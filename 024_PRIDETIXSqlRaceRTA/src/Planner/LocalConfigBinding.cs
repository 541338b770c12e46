/*
 * Immutable record binding a session identity to an offset configuration with separate server and
 * local channel offsets, all fixed by the constructor and only read afterward.
 */
namespace PRIDETIX.SqlRace.RTA.Planner;

internal sealed class LocalConfigBinding
{
    public LocalConfigBinding(
        string sessionIdentity,
        SELNEVO.Configuration.Configuration offsetConfig,
        uint serverChannelOffset,
        uint localChannelOffset)
    {
        // Arguments are stored as given without checks, so a null identity or configuration is
        // kept as null.
        SessionIdentity = sessionIdentity;
        OffsetConfig = offsetConfig;
        ServerChannelOffset = serverChannelOffset;
        LocalChannelOffset = localChannelOffset;
    }

    public string SessionIdentity { get; }
    public SELNEVO.Configuration.Configuration OffsetConfig { get; }
    public uint ServerChannelOffset { get; }
    public uint LocalChannelOffset { get; }
}
