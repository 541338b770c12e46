/*
 * Registers one service class with CoreWCF and exposes each automation contract on net.tcp and/or
 * web HTTP endpoints, using ports read from configuration with fallback defaults.
 * ConfigureAutomationServices adds the service, gets the ports from GetPort, then chains
 * ConfigureService once per contract. ConfigureService builds each address and hands web endpoints
 * to AddWebEndpoint. Last, it turns on HTTP GET metadata on the web port.
 * AutomationServiceHostBase is the singleton, concurrent base class that forwards the host
 * interface's logging calls to its inherited logging methods.
 */
using CoreWCF;
using CoreWCF.Configuration;
using CoreWCF.Description;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Server.Services;
using ZenteRix.Platform.Properties;
using System;

namespace ZenteRix.Automation.Server
{
    public static class AutomationServer
    {
        /// <summary>
        /// Shared by every TCP endpoint: infinite timeouts and size limits of Int32.MaxValue, so
        /// long-lived connections and large messages are not cut off by the binding.
        /// </summary>
        private static readonly NetTcpBinding ServerNetTcpBinding = new NetTcpBinding()
        {
            ReceiveTimeout = TimeSpan.MaxValue,
            SendTimeout = TimeSpan.MaxValue,
            MaxReceivedMessageSize = Int32.MaxValue,
            MaxBufferSize = Int32.MaxValue,
            MaxBufferPoolSize = Int32.MaxValue
        };
        /// <summary>
        /// Used by every web endpoint that AddWebEndpoint creates. It has the same limits as the
        /// TCP binding and no transport security.
        /// </summary>
        public static readonly WebHttpBinding ServerWebHttpBinding = new WebHttpBinding(WebHttpSecurityMode.None)
        {
            ReceiveTimeout = TimeSpan.MaxValue,
            SendTimeout = TimeSpan.MaxValue,
            MaxReceivedMessageSize = Int32.MaxValue,
            MaxBufferSize = Int32.MaxValue,
            MaxBufferPoolSize = Int32.MaxValue
        };
        public static readonly WebHttpBinding ServerWebHttpsBinding = new WebHttpBinding(WebHttpSecurityMode.Transport)
        {
            ReceiveTimeout = TimeSpan.MaxValue,
            SendTimeout = TimeSpan.MaxValue,
            MaxReceivedMessageSize = Int32.MaxValue,
            MaxBufferSize = Int32.MaxValue,
            MaxBufferPoolSize = Int32.MaxValue
        };

        public static IServiceBuilder ConfigureAutomationServices<TService>(this IServiceBuilder builder, ILogger logger, IConfigurationService configurationService, ServiceMetadataBehavior serviceMetadataBehavior) where TService : class, IAutomationServiceHost, IAutomationService
        {
            // The service type has to be registered before any endpoint is added for it. The empty
            // delegate leaves the service's options at their defaults.
            builder.AddService<TService>((_) => { });
            var ports = AutomationServer.GetPort(configurationService);
            logger.Information($"Automation API configured on ports: {ports.tcpPort}(tcp), {ports.webApiPort}(http)");
            // Where a contract has a Web counterpart, the base contract gets only a TCP endpoint
            // and the Web one only an HTTP endpoint. IApplicationService, for example, is net.tcp
            // only, and IApplicationServiceWeb is http only. IAlarmsService has no web endpoint at
            // all.
            builder
                .ConfigureService<TService, IApplicationService>(ports, addWebHttpEndpoint: false)
                .ConfigureService<TService, IApplicationServiceWeb>(ports, addNetTCPEndpoint: false)
                .ConfigureService<TService, IDataSourceService>(ports)
                .ConfigureService<TService, IDiagnosticsService>(ports)
                .ConfigureService<TService, IDialogProviderService>(ports)
                .ConfigureService<TService, IDisplayService>(ports)
                .ConfigureService<TService, INumericDisplayService>(ports)
                .ConfigureService<TService, IPageService>(ports)
                .ConfigureService<TService, IParameterDataAccessService>(ports)
                .ConfigureService<TService, IRecorderService>(ports)
                .ConfigureService<TService, ISessionService>(ports)
                .ConfigureService<TService, ISetService>(ports)
                .ConfigureService<TService, ISummaryDisplayService>(ports)
                .ConfigureService<TService, IAlarmsService>(ports, addWebHttpEndpoint: false)
                .ConfigureService<TService, ITimeBaseService>(ports, addWebHttpEndpoint: false)
                .ConfigureService<TService, ITimeBaseServiceWeb>(ports, addNetTCPEndpoint: false)
                .ConfigureService<TService, ITracerService>(ports)
                .ConfigureService<TService, IUpdateLoopStatisticsService>(ports)
                .ConfigureService<TService, IWaveformDisplayService>(ports)
                .ConfigureService<TService, IWorkbookService>(ports);

            serviceMetadataBehavior.HttpGetEnabled = true;
            serviceMetadataBehavior.HttpGetUrl = (new UriBuilder("http", "localhost", ports.webApiPort, "metadata")).Uri;
            return builder;
        }

        public static (int tcpPort, int webApiPort) GetPort(IConfigurationService configurationService)
        {
            // The success results of both lookups are ignored. Whatever value comes out is checked
            // by the fallback on return.
            configurationService.TryGetInt32Value(
                PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryAutomationService,
                PlatformResources.ConfigurationTcpPortNumber,
                out int tcpPort);
            configurationService.TryGetInt32Value(
                PlatformResources.ConfigurationGeneral,
                PlatformResources.ConfigurationSubCategoryAutomationService,
                PlatformResources.ConfigurationHttpPortNumber,
                out int webApiPort);

            // A port that is zero or negative falls back to its default, so tcp 0 becomes 9089 and
            // http -5 becomes 9090. Positive values pass through unchanged, including ones above
            // 65535.
            return (tcpPort > 0 ? tcpPort : 9089, webApiPort > 0 ? webApiPort : 9090);
        }

        /// <summary>
        /// Both endpoint kinds default to on. Passing false for both adds nothing for the contract.
        /// </summary>
        private static IServiceBuilder ConfigureService<TService, TContract>(
            this IServiceBuilder builder,
            (int tcpPort, int webApiPort) ports,
            bool addNetTCPEndpoint = true,
            bool addWebHttpEndpoint = true)
            where TService : class, IAutomationServiceHost, IAutomationService
        {
            if (addNetTCPEndpoint)
            {
                // The address is built from the scheme, the TCP port and the contract's relative
                // address, so every contract shares one port and is told apart by path.
                var netTcpAddress = AutomationSettings.GetEndPointAddress(
                    "net.tcp://",
                    ports.tcpPort,
                    AutomationServices.GetAddress<TContract>());

                builder.AddServiceEndpoint<TService, TContract>(ServerNetTcpBinding, netTcpAddress);
            }

            if (addWebHttpEndpoint)
            {
                // Always uses the plain http scheme and the unsecured web binding.
                AddWebEndpoint<TService, TContract>(
                    builder,
                    "http://",
                    ports.webApiPort,
                    ServerWebHttpBinding);
            }


            return builder;
        }

        /// <summary>
        /// The binding parameter is the scheme prefix string, not a binding object. The
        /// WebHttpBinding object comes in through webHttpBinding.
        /// </summary>
        private static void AddWebEndpoint<TService, TContract>(IServiceBuilder builder, string binding, int port, WebHttpBinding webHttpBinding)
            where TService : class, IAutomationServiceHost, IAutomationService
        {
            var netTcpAddress = AutomationSettings.GetEndPointAddress(
                    binding,
                    port,
                    AutomationServices.GetAddress<TContract>());

            builder.AddServiceWebEndpoint<TService, TContract>(
                    webHttpBinding,
                    netTcpAddress,
                    behaviour =>
                    {
                        // Wrapped style puts request parameters and responses inside an element
                        // named after the operation. Outgoing requests and responses are JSON.
                        behaviour.DefaultBodyStyle = CoreWCF.Web.WebMessageBodyStyle.Wrapped;
                        behaviour.DefaultOutgoingRequestFormat = CoreWCF.Web.WebMessageFormat.Json;
                        behaviour.DefaultOutgoingResponseFormat = CoreWCF.Web.WebMessageFormat.Json;
                    });
        }
    }

    /// <summary>
    /// Single instance mode means one object serves every call on every endpoint, and Multiple
    /// concurrency lets those calls run in parallel, so shared state in derived classes must
    /// tolerate concurrent access.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public abstract class AutomationServiceHostBase
        : AutomationServiceBase, IAutomationServiceHost
    {
        protected AutomationServiceHostBase(IComponentResolver componentResolver) :
             base(componentResolver)
        { }
        /// <summary>
        /// The explicit interface implementations hide these logging members from the class's
        /// public surface and forward each call to the matching inherited method.
        /// </summary>
        void IAutomationServiceHost.LogError(string message)
        {
            LogError(message);
        }

        void IAutomationServiceHost.LogInfo(string message)
        {
            LogInfo(message);
        }

        void IAutomationServiceHost.LogTrace(string message)
        {
            LogTrace(message);
        }
    }
}
