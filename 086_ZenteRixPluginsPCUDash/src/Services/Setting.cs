namespace ZenteRix.Plugins.PCUDash.Services
{
    /// <summary>
    /// Names of the PCU Dash settings kept in the configuration service; each name is the key of
    /// its value.
    /// </summary>
    internal enum Setting
    {
        AutoMappingCANParameters,
        CanBusIdentifier,
        LedStatusParameterName,
        RawFilesLocation
    }
}
