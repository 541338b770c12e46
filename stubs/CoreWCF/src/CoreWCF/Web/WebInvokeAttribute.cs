// Stand-in for CoreWCF.Web.WebInvokeAttribute (CoreWCF.WebHttp): marks a contract operation as served by the given HTTP method on a web endpoint.
using System;

namespace CoreWCF.Web
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebInvokeAttribute : Attribute
    {
        public string Method { get; set; }

        public WebMessageBodyStyle BodyStyle { get; set; }

        public WebMessageFormat RequestFormat { get; set; }

        public WebMessageFormat ResponseFormat { get; set; }
    }
}
