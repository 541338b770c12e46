// Stand-in for CoreWCF.Web.WebGetAttribute (CoreWCF.WebHttp): marks a contract operation as served by HTTP GET on a web endpoint.
using System;

namespace CoreWCF.Web
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebGetAttribute : Attribute
    {
        public WebMessageBodyStyle BodyStyle { get; set; }

        public WebMessageFormat RequestFormat { get; set; }

        public WebMessageFormat ResponseFormat { get; set; }
    }
}
