namespace ZenteRix.Platform.Recorders
{
    /// <summary>
    /// A database engine SQL Race stores sessions in.
    /// </summary>
    public interface IDbEngine
    {
        /// <summary>
        /// The connection string of the data source (server or file) on this engine.
        /// </summary>
        string GetConnectionString(string dataSource);
    }
}
