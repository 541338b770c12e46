namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// What a recorder's data source is doing, as the program shows it.
    /// </summary>
    public enum DataSourceState
    {
        NotInitialised,
        Idle,
        Recording,
        Stopping
    }
}
