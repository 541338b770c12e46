/*
 * Gives a property grid a fixed drop-down of local addresses to bind to. The list holds an
 * any-adapter entry from resources first, then every IPv4 unicast address on Ethernet and Wi-Fi
 * interfaces. It is rebuilt from the live adapters on each request, and the two flags make it the
 * only allowed set of values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using ZenteRix.Plugins.Recorders.Properties;
using TypeConverterBase = System.ComponentModel.TypeConverter;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    public sealed class NetworkInterfaceAddressTypeConverter : TypeConverterBase
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            var sources = new List<string> { Resources.NetworkAdapterAny };
            foreach (NetworkInterface networkInterface in interfaces)
            {
                // Loopback, tunnel and all other interface types are skipped.
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet
                    && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Wireless80211)
                {
                    continue;
                }

                foreach (UnicastIPAddressInformation address in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    // IPv6 addresses are dropped. An adapter with several IPv4 addresses adds one
                    // entry for each, and duplicates are not removed.
                    if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        sources.Add(address.Address.ToString());
                    }
                }
            }

            return new TypeConverterBase.StandardValuesCollection(sources);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
