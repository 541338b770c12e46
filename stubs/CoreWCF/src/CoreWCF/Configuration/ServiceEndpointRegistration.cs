// Stand-in for the endpoint records of CoreWCF's service builder (CoreWCF.Primitives): a contract of a service served at an address with a binding.
using System;
using CoreWCF.Channels;
using CoreWCF.Description;

namespace CoreWCF.Configuration
{
    public sealed class ServiceEndpointRegistration
    {
        public ServiceEndpointRegistration(Type serviceType, Type contractType, Binding binding, Uri address, WebHttpBehavior webHttpBehavior)
        {
            ServiceType = serviceType;
            ContractType = contractType;
            Binding = binding;
            Address = address;
            WebHttpBehavior = webHttpBehavior;
        }

        public Type ServiceType { get; }

        public Type ContractType { get; }

        public Binding Binding { get; }

        public Uri Address { get; }

        /// <summary>
        /// Set for web endpoints only.
        /// </summary>
        public WebHttpBehavior WebHttpBehavior { get; }
    }
}
