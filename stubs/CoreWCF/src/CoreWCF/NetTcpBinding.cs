// Stand-in for CoreWCF.NetTcpBinding (CoreWCF.NetTcp): the binding of net.tcp endpoints (recorded by the service builder; the stand-in frames no net.tcp traffic).
using CoreWCF.Channels;

namespace CoreWCF
{
    public class NetTcpBinding : Binding
    {
    }
}
