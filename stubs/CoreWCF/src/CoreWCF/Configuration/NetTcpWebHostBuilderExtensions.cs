// Stand-in for CoreWCF's UseNetTcp (CoreWCF.NetTcp): records the net.tcp listen address; the stand-in opens no net.tcp listener (no served package frames net.tcp).
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace CoreWCF.Configuration
{
    public static class NetTcpWebHostBuilderExtensions
    {
        public static IWebHostBuilder UseNetTcp(this IWebHostBuilder webHostBuilder, IPAddress ipAddress, int port)
        {
            return webHostBuilder.ConfigureServices(services => services.AddSingleton(new NetTcpListenAddress(new IPEndPoint(ipAddress, port))));
        }
    }
}
