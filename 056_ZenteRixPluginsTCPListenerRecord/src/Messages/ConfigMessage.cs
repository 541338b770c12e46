/*
 * Immutable config message that carries the identifier used to look up a configuration file.
 */
namespace ZenteRix.Plugins.TCPListenerRecorder.Messages
{
    internal sealed class ConfigMessage
    {
        public ConfigMessage(string configIdentifier)
        {
            ConfigIdentifier = configIdentifier;
        }

        public string ConfigIdentifier { get; }
    }
}
