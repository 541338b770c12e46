/*
 * Declares the metadata a packet container exposes: its data source, session key, type text and
 * stream name.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface IPacketContainer
    {
        string DataSource { get; }
        string SessionKey { get; }
        string Type { get; }
        string StreamName { get; }
    }
}
