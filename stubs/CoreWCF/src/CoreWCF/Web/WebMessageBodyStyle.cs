// Stand-in for CoreWCF.Web.WebMessageBodyStyle (CoreWCF.WebHttp): whether request and response bodies are wrapped in an object named after the operation's parameters / result.
namespace CoreWCF.Web
{
    public enum WebMessageBodyStyle
    {
        Bare,
        Wrapped,
        WrappedRequest,
        WrappedResponse
    }
}
