// Stand-in for CoreWCF.NetTcp's listen options: the address given to UseNetTcp.
using System.Net;

namespace CoreWCF.Configuration
{
    public sealed class NetTcpListenAddress
    {
        public NetTcpListenAddress(IPEndPoint endPoint)
        {
            EndPoint = endPoint;
        }

        public IPEndPoint EndPoint { get; }
    }
}
