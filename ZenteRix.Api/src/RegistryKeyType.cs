namespace ZenteRix.Api
{
    /// <summary>
    /// Selects the registry hive: per-user or machine-wide.
    /// </summary>
    public enum RegistryKeyType
    {
        CurrentUser,
        LocalMachine
    }
}
