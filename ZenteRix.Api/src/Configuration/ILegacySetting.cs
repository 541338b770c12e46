namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// A value of the settings that older versions kept in the registry.
    /// </summary>
    public interface ILegacySetting
    {
        string SubKey { get; }

        string RegistryKey { get; }

        string RegistryValue { get; }
    }
}
