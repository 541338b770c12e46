using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// The connection to a data service at the addresses of its configuration.
    /// </summary>
    public sealed class ServiceConnection : IServiceConnection
    {
        public ServiceConnection(IServiceConnectionConfig config)
        {
            Config = config;
        }

        public IServiceConnectionConfig Config { get; }
    }
}
