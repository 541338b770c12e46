using System.Collections.Generic;

namespace ZenteRix.Api
{
    public interface ISystemEnvironmentInfoProvider
    {
        IReadOnlyList<string> CommandLineArgs { get; }

        /// <summary>
        /// The machine's IPv4 addresses.
        /// </summary>
        IReadOnlyList<string> GetAllIpAddresses();
    }
}
