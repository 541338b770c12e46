using System;

namespace ZenteRix.Api.Data.DataSource
{
    /// <summary>
    /// Where a data service answers: its address and its web-socket address.
    /// </summary>
    public interface IServiceConnectionConfig
    {
        Uri Uri { get; }

        Uri WebSocketUri { get; }
    }
}
