// Stand-in for CoreWCF.Description.WebHttpBehavior (CoreWCF.WebHttp): the defaults a web endpoint applies to operations whose WebGet/WebInvoke attribute sets no body style or format.
using CoreWCF.Web;

namespace CoreWCF.Description
{
    public class WebHttpBehavior
    {
        public WebMessageBodyStyle DefaultBodyStyle { get; set; } = WebMessageBodyStyle.Bare;

        public WebMessageFormat DefaultOutgoingRequestFormat { get; set; } = WebMessageFormat.Xml;

        public WebMessageFormat DefaultOutgoingResponseFormat { get; set; } = WebMessageFormat.Xml;
    }
}
