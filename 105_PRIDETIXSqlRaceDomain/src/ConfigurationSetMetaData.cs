namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A configuration set used by a session: its identifier, the offset added to its channel ids
    /// in this session, and whether it is a logging (periodic) or row configuration set.
    /// </summary>
    public class ConfigurationSetMetaData
    {
        public ConfigurationSetMetaData(string identifier, uint offset, bool isLoggingConfigurationSet)
        {
            Identifier = identifier;
            Offset = offset;
            IsLoggingConfigurationSet = isLoggingConfigurationSet;
        }

        public string Identifier { get; }

        public uint Offset { get; }

        public bool IsLoggingConfigurationSet { get; }

        public override string ToString()
        {
            return $"Identifier: {Identifier}, Offset: {Offset}, Logging: {IsLoggingConfigurationSet}";
        }
    }
}
