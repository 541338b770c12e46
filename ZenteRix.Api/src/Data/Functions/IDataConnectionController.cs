namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The data sources of the user's database connections (handed from the plug-in's view model to the functions
    /// that read them).
    /// </summary>
    public interface IDataConnectionController
    {
        /// <summary>
        /// The data sources as the last <see cref="Refresh"/> read them.
        /// </summary>
        System.Collections.Generic.IReadOnlyCollection<ZenteRix.Api.Data.DataSource.IDataSource> DataConnections { get; }

        void Initialise();

        /// <summary>
        /// Reads the connections again.
        /// </summary>
        void Refresh();
    }
}
