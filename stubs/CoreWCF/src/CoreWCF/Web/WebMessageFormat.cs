// Stand-in for CoreWCF.Web.WebMessageFormat (CoreWCF.WebHttp): the body format of a web operation.
namespace CoreWCF.Web
{
    public enum WebMessageFormat
    {
        Xml,
        Json
    }
}
