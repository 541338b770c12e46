// Stand-in for CoreWCF.Description.ServiceMetadataBehavior (CoreWCF.Primitives): when HttpGetEnabled, the service model answers GET at HttpGetUrl with the web endpoints it serves (JSON list instead of WSDL).
using System;

namespace CoreWCF.Description
{
    public class ServiceMetadataBehavior
    {
        public bool HttpGetEnabled { get; set; }

        public Uri HttpGetUrl { get; set; }
    }
}
