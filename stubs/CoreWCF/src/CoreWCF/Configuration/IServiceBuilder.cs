// Stand-in for CoreWCF.Configuration.IServiceBuilder (CoreWCF.Primitives): services and their endpoints, configured in UseServiceModel.
using System;
using CoreWCF.Channels;
using CoreWCF.Description;

namespace CoreWCF.Configuration
{
    public interface IServiceBuilder
    {
        /// <summary>
        /// Far fewer overloads than CoreWCF's interface.
        /// </summary>
        IServiceBuilder AddService<TService>(Action<ServiceOptions> options) where TService : class;

        IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, Uri address) where TService : class;

        IServiceBuilder AddServiceWebEndpoint<TService, TContract>(WebHttpBinding binding, Uri address, Action<WebHttpBehavior> configureWebHttpBehavior) where TService : class;
    }
}
