// Stand-in for CoreWCF.WebHttpBinding (CoreWCF.WebHttp): the binding of web (HTTP/JSON) endpoints, served through ASP.NET Core routing.
using CoreWCF.Channels;

namespace CoreWCF
{
    public class WebHttpBinding : Binding
    {
        public WebHttpBinding(WebHttpSecurityMode securityMode)
        {
            SecurityMode = securityMode;
        }

        public WebHttpSecurityMode SecurityMode { get; }
    }
}
