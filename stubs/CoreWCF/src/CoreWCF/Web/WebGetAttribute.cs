// Stand-in for CoreWCF.Web.WebGetAttribute (CoreWCF.WebHttp): marks a contract operation as served by HTTP GET on a web endpoint.
using System;

namespace CoreWCF.Web
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class WebGetAttribute : Attribute
    {
        private WebMessageBodyStyle bodyStyle;

        /// <summary>
        /// Set on the attribute, even to Bare, the operation's body style wins over the endpoint's default.
        /// </summary>
        public WebMessageBodyStyle BodyStyle
        {
            get => bodyStyle;
            set
            {
                bodyStyle = value;
                IsBodyStyleSetExplicitly = true;
            }
        }

        internal bool IsBodyStyleSetExplicitly { get; private set; }

        public WebMessageFormat RequestFormat { get; set; }

        public WebMessageFormat ResponseFormat { get; set; }
    }
}
