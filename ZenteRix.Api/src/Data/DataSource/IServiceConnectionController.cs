using System.Collections.Generic;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// The program's data service connections.
    /// </summary>
    public interface IServiceConnectionController
    {
        IReadOnlyCollection<IServiceDataSource> ServiceConnections { get; }

        void Initialise();
    }
}
