// Stand-in for CoreWCF's service builder (CoreWCF.Primitives): records the services and endpoints that UseServiceModel then serves.
using System;
using System.Collections.Generic;
using CoreWCF.Channels;
using CoreWCF.Description;

namespace CoreWCF.Configuration
{
    public sealed class ServiceBuilder : IServiceBuilder
    {
        private readonly List<Type> services = new List<Type>();
        private readonly List<ServiceEndpointRegistration> endpoints = new List<ServiceEndpointRegistration>();

        public IReadOnlyList<Type> Services => services;

        public IReadOnlyList<ServiceEndpointRegistration> Endpoints => endpoints;

        public IServiceBuilder AddService<TService>(Action<ServiceOptions> options) where TService : class
        {
            // The options are filled in and then dropped, unlike CoreWCF, which applies them (such
            // as base addresses) to the service.
            options?.Invoke(new ServiceOptions());
            if (!services.Contains(typeof(TService)))
            {
                services.Add(typeof(TService));
            }

            return this;
        }

        public IServiceBuilder AddServiceEndpoint<TService, TContract>(Binding binding, Uri address) where TService : class
        {
            RequireService(typeof(TService));
            endpoints.Add(new ServiceEndpointRegistration(typeof(TService), typeof(TContract), binding, address, null));
            return this;
        }

        public IServiceBuilder AddServiceWebEndpoint<TService, TContract>(WebHttpBinding binding, Uri address, Action<WebHttpBehavior> configureWebHttpBehavior)
            where TService : class
        {
            RequireService(typeof(TService));
            var behavior = new WebHttpBehavior();
            configureWebHttpBehavior?.Invoke(behavior);
            endpoints.Add(new ServiceEndpointRegistration(typeof(TService), typeof(TContract), binding, address, behavior));
            return this;
        }

        private void RequireService(Type serviceType)
        {
            if (!services.Contains(serviceType))
            {
                throw new InvalidOperationException($"Service {serviceType.FullName} must be added with AddService before its endpoints.");
            }
        }
    }
}
