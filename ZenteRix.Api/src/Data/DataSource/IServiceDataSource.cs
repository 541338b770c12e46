using System;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// A data source served by a data service connection.
    /// </summary>
    public interface IServiceDataSource : IDataSource
    {
        Guid InstanceIdentifier { get; }

        string FriendlyName { get; }

        DataSourceConnectionState State { get; }

        IServiceConnection Connection { get; }
    }
}
