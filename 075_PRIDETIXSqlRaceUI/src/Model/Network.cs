using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace PRIDETIX.SqlRace.UI.Model
{
    /// <summary>
    /// The IPv4 addresses of this machine that a listener can be bound to.
    /// </summary>
    internal static class Network
    {
        /// <summary>
        /// The IPv4 addresses of the network interfaces that are up, in text form.
        /// </summary>
        public static IEnumerable<string> GetIpAddressesV4()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                                   .Where(n => n.OperationalStatus == OperationalStatus.Up)
                                   .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                                   .Select(a => a.Address)
                                   .Where(a => a.AddressFamily == AddressFamily.InterNetwork)
                                   .Select(a => a.ToString())
                                   .Distinct()
                                   .ToList();
        }

        /// <summary>
        /// True when the text is an IPv4 address of this machine.
        /// </summary>
        public static bool IsValidAddressForCurrentMachine(string ipAddress)
        {
            return IPAddress.TryParse(ipAddress, out var address)
                   && GetIpAddressesV4().Contains(address.ToString());
        }
    }
}
