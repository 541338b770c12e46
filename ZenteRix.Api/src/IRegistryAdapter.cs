namespace ZenteRix.Api
{
    /// <summary>
    /// Reads values of one registry key: <see cref="SubKey"/> under <see cref="BaseRegistryKey"/>.
    /// </summary>
    public interface IRegistryAdapter
    {
        RegistryKeyType BaseRegistryKey { get; set; }

        string SubKey { get; set; }

        bool ReadValue(string valueName, out string value);
    }
}
