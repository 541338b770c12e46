namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// One value of the legacy settings: its sub-key, key and text.
    /// </summary>
    public sealed class LegacySetting : ILegacySetting
    {
        public LegacySetting(string subKey, string registryKey, string registryValue)
        {
            SubKey = subKey;
            RegistryKey = registryKey;
            RegistryValue = registryValue;
        }

        public string SubKey { get; }

        public string RegistryKey { get; }

        public string RegistryValue { get; }
    }
}
