// Stand-in for CoreWCF.WebHttpSecurityMode (CoreWCF.WebHttp): whether a web endpoint uses transport security (HTTPS).
namespace CoreWCF
{
    public enum WebHttpSecurityMode
    {
        None,
        Transport,
        TransportCredentialOnly
    }
}
