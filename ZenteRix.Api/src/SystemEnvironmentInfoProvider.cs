using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ZenteRix.Api
{
    public sealed class SystemEnvironmentInfoProvider : ISystemEnvironmentInfoProvider
    {
        /// <summary>
        /// Includes the program name as the first element.
        /// </summary>
        public IReadOnlyList<string> CommandLineArgs => Environment.GetCommandLineArgs();

        public IReadOnlyList<string> GetAllIpAddresses()
        {
            // Only interfaces that are up and only IPv4 addresses, with duplicates removed. The
            // list is empty when nothing qualifies.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => a.Address.ToString())
                .Distinct()
                .ToList();
        }
    }
}
