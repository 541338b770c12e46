namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// Unloaded is first, so it is the default value.
    /// </summary>
    public enum DataSourceConnectionState
    {
        Unloaded,
        Connecting,
        Connected,
        Disconnecting,
        Disconnected,
        Faulted
    }
}
