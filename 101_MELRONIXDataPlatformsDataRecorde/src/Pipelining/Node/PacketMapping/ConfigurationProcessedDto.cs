/*
 * Immutable pair of a session key and a config ID, both set once by the constructor and never
 * changed afterwards.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.PacketMapping;

internal class ConfigurationProcessedDto
{
    public string SessionKey { get; }
    public string ConfigId { get; }
    
    public ConfigurationProcessedDto(string sessionKey,string configId)
    {
        SessionKey = sessionKey;
        ConfigId = configId;
    }
}
